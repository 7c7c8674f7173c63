using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Delegates;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Provides a summary of nlcs check results to provide a checker overview
    /// to the user.
    /// </summary>
    public interface ICheckReportSummaryViewModel
    {
        /// <summary>
        /// The nlcs version used to run the check.
        /// </summary>
        string NlcsVersion { get; }

        /// <summary>
        /// Count of checked layer check report items.
        /// </summary>
        int NumberOfCheckedLayerItems { get; }

        /// <summary>
        /// Count of checked object check report items.
        /// </summary>
        int NumberOfCheckedObjectItems { get; }

        /// <summary>
        /// Count of checked style check report items.
        /// </summary>
        int NumberOfCheckedStyleItems { get; }
        
        /// <summary>
        /// Count of layers that are considered correct.
        /// </summary>
        int NumberOfCorrectLayerItems { get; }

        /// <summary>
        /// Count of objects that are considered correct.
        /// </summary>
        int NumberOfCorrectObjectItems { get; }

        /// <summary>
        /// Count of styles that are considered correct.
        /// </summary>
        int NumberOfCorrectStyleItems { get; }
        
        /// <summary>
        /// Opens the nlcs details window.
        /// </summary>
        ICommand CommandOpenDetails { get; set; }
        
        /// <summary>
        /// Places the nlcs report summary in <see cref="ICheckReport"/> as a table in a
        /// gcxt file.
        /// </summary>
        ICommand CommandPlaceCheckerReport { get; set; }

        /// <summary>
        /// Echoes a repair request.
        /// </summary>
        event AnalysisDelegates.RequestRepair OnRequestRepair;
    }
}
