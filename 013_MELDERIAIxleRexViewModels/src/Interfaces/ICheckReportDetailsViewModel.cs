using MELDERIA.IxleRex.ViewModels.Delegates;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the nlcs checker report with filters to navigate the results.
    /// </summary>
    public interface ICheckReportDetailsViewModel : IViewModelBase
    {
        /// <summary>
        /// True, to include all layers report items in the export.
        /// </summary>
        bool Export_IncludeLayers { get; set; }

        /// <summary>
        /// True, to include all objects report items in the export.
        /// </summary>
        bool Export_IncludeObjects { get; set; }

        /// <summary>
        /// True, to include all styles report items in the export.
        /// </summary>
        bool Export_IncludeStyles { get; set; }
        
        /// <summary>
        /// Opens the properties window for a given report item.
        /// </summary>
        ICommand CommandOpenProperties { get; set; }

        /// <summary>
        /// Runs the repair option on all checked report items with errors.
        /// </summary>
        ICommand CommandRunRepair { get; set; }

        /// <summary>
        /// True, if the repair options should be available.
        /// </summary>
        bool EnableRepair { get; }

        /// <summary>
        /// Maintains a count of all report items that need reparing.
        /// </summary>
        int NumberOfItemsToRepair { get; set; }

        /// <summary>
        /// True, if colors should be included in the repair process.
        /// </summary>
        bool Repair_FixColor { get; set; }

        /// <summary>
        /// True, if line types should be included in the repair process.
        /// </summary>
        bool Repair_FixLineType { get; set; }

        /// <summary>
        /// True, if line weights should be included in the repair process.
        /// </summary>
        bool Repair_FixLineWeight { get; set; }
        
        /// <summary>
        /// Exports the report to a pdf/excel file in user humanReadableFormat.
        /// </summary>
        ICommand CommandExportToPdf { get; set; }

        /// <summary>
        /// True, to include all correct report items in the export.
        /// </summary>
        bool Export_IncludeCorrectItems { get; set; }

        /// <summary>
        /// True, if the checker report is currently being exported.
        /// </summary>
        bool IsRunningExport { get; set; }

        /// <summary>
        /// Group containing the filter results used to
        /// navigate the checker report.
        /// </summary>
        IExpanderGroup CategoryGroups { get; }

        /// <summary>
        /// Displays all layer report items and allows filtering/mapping.
        /// </summary>
        ICheckReportChapter<ICheckReportLayerItemViewModel> CheckedLayerGroup { get; }

        /// <summary>
        /// Displays all object report items and allows filtering/mapping.
        /// </summary>
        ICheckReportChapter<ICheckReportObjectItemViewModel> CheckedObjectGroup { get; }

        /// <summary>
        /// Displays all style report items and allows filtering/mapping.
        /// </summary>
        ICheckReportChapter<ICheckReportStyleItemViewModel> CheckedStyleGroup { get; }

        /// <summary>
        /// Echoes the repair request of the user.
        /// </summary>
        event AnalysisDelegates.RequestRepair OnRequestRepair;
    }
}
