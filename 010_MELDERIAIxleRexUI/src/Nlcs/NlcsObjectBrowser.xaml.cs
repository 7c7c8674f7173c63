/*
 * Window bound to an INlcsBrowserViewModel. It scrolls to the right edge when the view model's
 * item groups change, blocks right-clicks in its lists, and passes the item picked in any list to
 * the view model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;
namespace MELDERIA.IxleRex.UI.Nlcs
{
    /// <summary>
    /// Interaction logic for NlcsObjectBrowser.xaml
    /// </summary>
    public partial class NlcsObjectBrowser : IxleRexWindow<INlcsBrowserViewModel>
    {
        //============ CONSTRUCTORS ============

        public NlcsObjectBrowser(INlcsBrowserViewModel viewModel) : base(viewModel)
        {
            // Subscribed for the window's lifetime, with no matching unsubscribe here.
            viewModel.ItemGroupsCollectionChanged += () => { OnItemGroupsCollectionChanged(); };
        }

        //============ METHODS ============
        protected override void InitializeWindow()
        {
            InitializeComponent();
        }

        private void OnItemGroupsCollectionChanged()
        {
            if (ScrollViewerBrowser != null)
            {
                // Background priority lets layout take in the new groups first, so the scroll bar
                // visibility and scroll extent checked below are current.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ScrollViewerBrowser.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                    {
                        ScrollViewerBrowser.ScrollToRightEnd();
                    }
                }), DispatcherPriority.Background);
            }
        }

        private void ListView_Initialized(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            if (listView != null)
            {
                // Hooked per list when it initializes, so every list gets the handler, even lists
                // created from a template.
                listView.PreviewMouseRightButtonDown += ListView_PreviewMouseRightButtonDown;
            }
        }

        /// <summary>
        /// Each folder list passes the item the user picks to the view model; a list is never
        /// bound to the shared selection, so lists that lack the item leave it alone.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes items is ignored, so deselecting in one list does not
            // clear the view model's selection.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is INlcsItemViewModel item)
            {
                ((INlcsBrowserViewModel)DataContext).SelectedListItem = item;
            }
        }

        private void ListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the right-click from reaching the list, so
            // it cannot change the selection.
            e.Handled = true;
        }
    }
}
