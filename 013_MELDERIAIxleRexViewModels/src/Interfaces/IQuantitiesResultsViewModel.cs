/*
 * Contract for quantity analysis results split into area-, line- and point-based lists. It has
 * show toggles, table and Excel export commands, and a FiltersChanged event.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IQuantitiesResultsViewModel
  {
    IEnumerable<IAnalysisResultViewModel> AreaBased { get; }

    IEnumerable<IAnalysisResultViewModel> LineBased { get; }

    IEnumerable<IAnalysisResultViewModel> PointBased { get; }

    bool ShowArea { get; set; }

    bool ShowCount { get; set; }

    bool ShowLength { get; set; }

    ICommand CommandPlaceTable { get; set; }

    ICommand CommandExportToExcel { get; set; }

    IExpanderGroup ExpanderGroup { get; }

    /// <summary>
    /// Typed with the delegate from Delegates.AnalysisDelegates, so handlers must match that
    /// signature.
    /// </summary>
    event Delegates.AnalysisDelegates.NotifyFiltersChanged FiltersChanged;
  }
}
