using System.Collections.Generic;
using System.Windows.Input;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Analysis
{
    /// <summary>
    /// Wraps the compiled results of all legend parts.
    /// </summary>
    public interface ILegendViewModel
    {
        /// <summary>
        /// The compiled results of all hatching legend items.
        /// </summary>
        IEnumerable<IAnalysisResultViewModel> Hatches { get; }

        /// <summary>
        /// The compiled results of all line legend items.
        /// </summary>
        IEnumerable<IAnalysisResultViewModel> Lines { get; }

        /// <summary>
        /// The compiled results of all symbol legend items.
        /// </summary>
        IEnumerable<IAnalysisResultViewModel> Symbols { get; }

        /// <summary>
        /// True, if count column should be visible in tables.
        /// </summary>
        bool ShowCount { get; set; }

        /// <summary>
        /// Places the legend in a gcxt drawing.
        /// </summary>
        ICommand CommandPlaceTable { get; set; }

        /// <summary>
        /// Exports all items within the legend to excel sheets.
        /// </summary>
        ICommand CommandExportToExcel { get; set; }

        /// <summary>
        /// Holds all the grouped legend results.
        /// </summary>
        IExpanderGroup ExpanderGroup { get; }

        /// <summary>
        /// Fires the filters changed event.
        /// </summary>
        event AnalysisDelegates.NotifyFiltersChanged FiltersChanged;
    }
}
