/*
 * Keeps the quantities and legend lists of the analysis panel sized to the space they have, and
 * shows or hides their count, length and area columns. A size change of either border, or any
 * expander of a group opening or closing, recomputes one shared maximum height for that group's
 * three list views. When a grid's data context becomes the expected view model, the column widths
 * are set from its current flags and then set again on each of its FiltersChanged events. The
 * boolean fields remember the last flags applied, so a column gets its default width back only
 * when it goes from hidden to shown.
 */
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Analysis;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELDERIA.IxleRex.UI.Analysis
{
    /// <summary>
    /// Interaction logic for AnalysisPanel.xaml
    /// </summary>

    public partial class AnalysisPanel : IxleRexControl
    {
        //============ CONSTANTS ============
        private const double _expanderHeaderHeight = 25;
        private const double _resultsTitleHeight = 25;
        private const double _buttonsRowHeight = 30;

        /// <summary>
        /// Subtracted once from the border height, whatever the number of expanders.
        /// </summary>
        private const double _resultsMargins = 25;

        /// <summary>
        /// Widths a column is given when it is shown again after being hidden; any width the column
        /// had before it was hidden is not kept.
        /// </summary>
        private const double _columnCountDefaultWidth = 50;
        private const double _columnLengthDefaultWidth = 120;
        private const double _columnAreaDefaultWidth = 140;

        //============ FIELDS ============
        private bool _showCount_Quantities = true;
        /// <summary>
        /// All flags start true, so a first call with a flag set leaves that column's width as the
        /// markup made it; only a change from false to true writes a default width.
        /// </summary>
        private bool _showArea = true;
        private bool _showLength = true;

        /// <summary>
        /// Tracked apart from the quantities count flag, because the legend and quantities view
        /// models raise their own FiltersChanged events.
        /// </summary>
        private bool _showCount_Legend = true;

        //============ CONSTRUCTORS ============
        public AnalysisPanel()
        {
            // Each size change of a border, or each expander of that group opening or closing,
            // runs the height split for that group again.
            Border_Quantities.SizeChanged += (s, e) => { UpdateListHeights_Quantities(); };

            Expander_Quantities_AreaBased.Collapsed += (s, e) => { UpdateListHeights_Quantities(); };
            Expander_Quantities_AreaBased.Expanded += (s, e) => { UpdateListHeights_Quantities(); };

            Expander_Quantities_LineBased.Collapsed += (s, e) => { UpdateListHeights_Quantities(); };
            Expander_Quantities_LineBased.Expanded += (s, e) => { UpdateListHeights_Quantities(); };

            Expander_Quantities_PointBased.Collapsed += (s, e) => { UpdateListHeights_Quantities(); };
            Expander_Quantities_PointBased.Expanded += (s, e) => { UpdateListHeights_Quantities(); };

            Border_Legend.SizeChanged += (s, e) => { UpdateListHeights_Legend(); };

            Expander_Legend_Lines.Collapsed += (s, e) => { UpdateListHeights_Legend(); };
            Expander_Legend_Lines.Expanded += (s, e) => { UpdateListHeights_Legend(); };

            Expander_Legend_Hatches.Collapsed += (s, e) => { UpdateListHeights_Legend(); };
            Expander_Legend_Hatches.Expanded += (s, e) => { UpdateListHeights_Legend(); };

            Expander_Legend_Symbols.Collapsed += (s, e) => { UpdateListHeights_Legend(); };
            Expander_Legend_Symbols.Expanded += (s, e) => { UpdateListHeights_Legend(); };

            // Column widths are driven by whichever view model becomes the grid's data context,
            // not set here.
            Grid_Quantities.DataContextChanged += GridQuantities_DataContextChanged;
            Grid_Legend.DataContextChanged += GridLegend_DataContextChanged;
        }

        //============ METHODS ============
        protected override void InitializeControl()
        {
            InitializeComponent();
        }

        private void UpdateListHeights_Quantities()
        {
            UpdateListHeights(Border_Quantities, new Expander[] { Expander_Quantities_AreaBased, Expander_Quantities_LineBased, Expander_Quantities_PointBased }, new ListView[] { ListView_Quantities_AreaBased, ListView_Quantities_LineBased, ListView_Quantities_PointBased });
        }

        private void UpdateListHeights_Legend()
        {
            UpdateListHeights(Border_Legend, new Expander[] { Expander_Legend_Lines, Expander_Legend_Hatches, Expander_Legend_Symbols }, new ListView[] { ListView_Legend_Lines, ListView_Legend_Hatches, ListView_Legend_Symbols });
        }

        private void UpdateListHeights(Border border, Expander[] expanders, ListView[] listViews)
        {
            var totalAvailableHeight = border.ActualHeight;
            // Nothing is changed while the border has no measured height.
            if (!Double.IsNaN(totalAvailableHeight))
            {
                var expandersCount = expanders.Count(x => x.IsExpanded);
                // With no expander open, the list heights are left as they were.
                if (expandersCount > 0)
                {
                    var totalExpandersCount = expanders.Count();
                    // Headers count for every expander, open or closed. Example: border 400, three
                    // expanders: 400 - 75 - 25 - 30 - 25 = 245; with two open, each list may be at
                    // most 122.5.
                    var totalAvailableHeightForResults = totalAvailableHeight - (totalExpandersCount * _expanderHeaderHeight) - _resultsTitleHeight - _buttonsRowHeight - _resultsMargins;
                    var maxHeight = (totalAvailableHeightForResults / expandersCount);
                    // A result of zero or less keeps the previous MaxHeight, so a small border
                    // never gets a negative or zero limit.
                    if (maxHeight > 0)
                    {
                        // The same limit goes to every list in the group, closed ones included, so
                        // it is already right when one opens.
                        foreach (var listView in listViews)
                        {
                            listView.MaxHeight = maxHeight;
                        }
                    }
                }
            }
        }

        private void GridQuantities_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = (sender as Grid);
            if (grid != null)
            {
                // Any other type, or null, leaves the columns as they are and subscribes to
                // nothing.
                var dataContext = grid.DataContext as IQuantitiesResultsViewModel;
                if (dataContext != null)
                {
                    ToggleColumns_Quantities(dataContext.ShowCount, dataContext.ShowLength, dataContext.ShowArea);
                    // The event passes count, length and area in the order this method takes them,
                    // so it is subscribed directly.
                    dataContext.FiltersChanged += ToggleColumns_Quantities;
                }
            }
        }

        private void GridLegend_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = (sender as Grid);
            if (grid != null)
            {
                var dataContext = grid.DataContext as ILegendViewModel;
                if (dataContext != null)
                {
                    ToggleColumns_Legend(dataContext.ShowCount);
                    // The legend uses the same three-flag event but reacts only to the count flag.
                    dataContext.FiltersChanged += (showCount, showLength, showArea) => { ToggleColumns_Legend(showCount); };
                }
            }
        }

        private void ToggleColumns_Quantities(bool showCount, bool showLength, bool showArea)
        {
            if (showCount)
            {
                if (!_showCount_Quantities)
                {
                    GridViewColumn_Quantities_AreaBased_Count.Width = _columnCountDefaultWidth;
                    GridViewColumn_Quantities_LineBased_Count.Width = _columnCountDefaultWidth;
                    GridViewColumn_Quantities_PointBased_Count.Width = _columnCountDefaultWidth;
                }
            }
            else
            {
                // Width 0 hides a column; the count column exists in all three quantity lists.
                GridViewColumn_Quantities_AreaBased_Count.Width = 0;
                GridViewColumn_Quantities_LineBased_Count.Width = 0;
                GridViewColumn_Quantities_PointBased_Count.Width = 0;
            }

            if (showLength)
            {
                if (!_showLength)
                {
                    // Only the line-based list has a length column, and only the area-based list
                    // has an area column.
                    GridViewColumn_Quantities_LineBased_Length.Width = _columnLengthDefaultWidth;
                }
            }
            else
            {
                GridViewColumn_Quantities_LineBased_Length.Width = 0;
            }

            if (showArea)
            {
                if (!_showArea)
                {
                    GridViewColumn_Quantities_AreaBased_Area.Width = _columnAreaDefaultWidth;
                }
            }
            else
            {
                GridViewColumn_Quantities_AreaBased_Area.Width = 0;
            }

            // Stored after the widths are set, so the next call compares against what is now on
            // screen.
            _showCount_Quantities = showCount;
            _showLength = showLength;
            _showArea = showArea;
        }

        private void ToggleColumns_Legend(bool showCount)
        {
            if (showCount)
            {
                if (!_showCount_Legend)
                {
                    // Same rule as the quantity columns: a count column gets its default width
                    // back only when it was hidden before.
                    GridViewColumn_Legend_Lines_Count.Width = _columnCountDefaultWidth;
                    GridViewColumn_Legend_Hatches_Count.Width = _columnCountDefaultWidth;
                    GridViewColumn_Legend_Symbols_Count.Width = _columnCountDefaultWidth;
                }
            }
            else
            {
                GridViewColumn_Legend_Lines_Count.Width = 0;
                GridViewColumn_Legend_Hatches_Count.Width = 0;
                GridViewColumn_Legend_Symbols_Count.Width = 0;
            }

            _showCount_Legend = showCount;
        }
    }    
}
