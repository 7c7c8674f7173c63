/*
 * Turns layout events of a check-report chapter into view-model calls. On each height change it
 * works out the space left for scrolling content and stores it in MaximumContentSpace. Derived
 * views route scroll events to ScrollViewer_ScrollChanged, which calls ScrollDown on the group
 * view model once the user scrolls down into the last fifth of the scrollable range.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Analysis.CheckReport
{
    public abstract class CheckReportChapterControl<T> : IxleRexControl
        where T : ICheckReportItemViewModel
    {
        private const double _heightPerExpanderHeader = 25;
        private const double _checkBoxRow = 25;
        private const double _margins = 5;

        public CheckReportChapterControl()
        {
            // Attached after the base constructor has already loaded the XAML through
            // InitializeControl.
            SizeChanged += UpdateScrollHeight;
        }

        protected void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                // A ListView sender is resolved to the ScrollViewer inside its visual tree.
                var list = sender as ListView;
                if (list != null)
                {
                    scrollViewer = list.GetChildOfType<ScrollViewer>();
                }
            }
            var viewModel = scrollViewer.DataContext as ICheckReportGroup<T>;
            if (viewModel != null)
            {
                var scrollableHeight = scrollViewer.ScrollableHeight;
                if (scrollableHeight > 0)
                {
                    var currentScrollOffset = scrollViewer.ContentVerticalOffset;
                    // The trigger zone starts at 80% of the range. With ScrollableHeight 500 it
                    // fires once the offset reaches 400 and the change is downward; content that
                    // fits (0) never triggers.
                    var bottomScrollOffset = scrollableHeight - (scrollableHeight * 0.2);
                    if (currentScrollOffset >= bottomScrollOffset && e.VerticalChange > 0)
                    {
                        viewModel.ScrollDown();
                    }
                }
            }
        }

        protected void UpdateScrollHeight(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                var viewModel = DataContext as ICheckReportChapter<T>;
                if (viewModel != null)
                {
                    var totalChapterSpace = ActualHeight;
                    var totalGroupSpace = viewModel.ReportGroups.Count() * _checkBoxRow;
                    // Example: height 400 with three groups gives 400 - 75 - 25 - 5 = 295; no
                    // lower bound is applied.
                    var newScrollSpace = totalChapterSpace - totalGroupSpace - _heightPerExpanderHeader - _margins;

                    viewModel.MaximumContentSpace = newScrollSpace;
                }
            }
        }
    }
}
