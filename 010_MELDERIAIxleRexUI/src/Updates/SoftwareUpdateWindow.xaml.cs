/*
 * Code-behind for the software update window bound to an ISoftwareUpdatesViewModel; it loads its
 * XAML and hands hyperlink navigation requests to the view model.
 */
namespace MELDERIA.IxleRex.UI.Updates
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using BaseComponents;
    using ViewModels.Interfaces;

    /// <summary>
    /// Interaction logic for SoftwareUpdateWindow.  
    /// </summary>
    public partial class SoftwareUpdateWindow : IxleRexWindow<ISoftwareUpdatesViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareUpdateWindow"/>
        /// </summary>
        public SoftwareUpdateWindow(ISoftwareUpdatesViewModel viewModel) : base(viewModel)
        {
        }

        protected override void InitializeWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Passes the navigation event arguments on to CommandOpenHyperlink; the DataContext must
        /// implement ISoftwareUpdatesViewModel, otherwise the cast throws.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            ((ISoftwareUpdatesViewModel)DataContext).CommandOpenHyperlink.Execute(e);
        }
    }
}
