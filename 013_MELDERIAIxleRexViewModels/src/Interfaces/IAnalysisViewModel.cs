using System.Windows.Input;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Analysis;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// View model for the analysis panel, which runs the quantities and legend analyses and the
    /// NLCS checker.
    /// </summary>
    public interface IAnalysisViewModel
    {
        /// <summary>
        /// Runs the quantities analysis.
        /// </summary>
        ICommand CommandRunQuantitiesAnalysis { get; set; }

        /// <summary>
        /// Runs the legend analysis.
        /// </summary>
        ICommand CommandRunLegendAnalysis { get; set; }

        /// <summary>
        /// True, if the quantities analysis has run.
        /// </summary>
        bool HasRunQuantitiesAnalysis { get; }

        /// <summary>
        /// Tracks whether the nlcs checker has run successfully.
        /// Used to alert the user when they attempt to change the
        /// repair settings when no check has been run.
        /// </summary>
        bool HasRunChecker { get; set; }

        /// <summary>
        /// True, if the selection mode is 'All'.
        /// </summary>
        bool SelectionMode_All { get; set; }

        /// <summary>
        /// True, if the selection mode is 'Selected'.
        /// </summary>
        bool SelectionMode_Selected { get; set; }

        /// <summary>
        /// Runs the NLCS checker.
        /// </summary>
        ICommand CommandRunChecker { get; set; }

        /// <summary>
        /// Displays opens (if null) or initializes dialog to display the checker report summary.
        /// </summary>
        ICheckReportSummaryViewModel CheckReportSummary { get; set; }

        /// <summary>
        /// True, if default objects should be included in the check run.
        /// </summary>
        bool Checker_IncludeDefaults { get; set; }

        /// <summary>
        /// True, if objects on external references should be included in the check run.
        /// </summary>
        bool Checker_IncludeExternalReferences { get; set; }

        /// <summary>
        /// True, if objects should be included in the check run.
        /// </summary>
        bool Checker_IncludeObjects { get; set; }

        /// <summary>
        /// True, if styles should be included in the check run.
        /// </summary>
        bool Checker_IncludeStyles { get; set; }

        /// <summary>
        /// True, if layers should be included in the check run.
        /// </summary>
        bool Checker_IncludeLayers { get; set; }

        /// <summary>
        /// True, if the checker is currently running.
        /// </summary>
        bool IsRunningChecker { get; set; }
        
        /// <summary>
        /// True, if the checker should display its results.
        /// </summary>
        bool ShowCheckerResults { get; }

        /// <summary>
        /// Displays the results of the quantities analysis.
        /// </summary>
		IQuantitiesResultsViewModel QuantitiesResults { get; set; }

        /// <summary>
        /// True, if the legend analysis has run.
        /// </summary>
        bool HasRunLegendAnalysis { get; }

        /// <summary>
        /// Displays the results of the legend analysis.
        /// </summary>
        ILegendViewModel Legend { get; set; }
    }
}
