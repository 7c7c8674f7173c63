/*
 * Contract for checking a drawing into a report, repairing the checked items and exporting the
 * report to PDF. Include flags choose which sections take part.
 */
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ICheckerService
    {
        IPdfDocument ExportToPDF(
            ICheckReport checkReport,
            string saveFilePath,
            bool includeLayers,
            bool includeObjects,
            bool includeStyles,
            bool includeDefaults,
            bool includeExternalReferences,
            bool includeCorrectItems,
            string screenshotPath
        );

        /// <summary>
        /// filterObjectHandles defaults to null, so callers may omit it.
        /// </summary>
        Task<ICheckReport> RunChecker(
            bool includeLayers,
            bool includeObjects,
            bool includeStyleItems,
            bool includeDefaultItems,
            bool includeExternalReferences,
            IEnumerable<long> filterObjectHandles = default
        );

        /// <summary>
        /// Each fix flag selects one property for repair: color, line type or line weight.
        /// </summary>
        void RunRepair(
            IEnumerable<ICheckedLayerItem> layers,
            IEnumerable<ICheckedObjectItem> objectItems,
            bool fixColor,
            bool fixLineType,
            bool fixLineWeight,
            IProgressHelper progressHelper
        );
    }
}
