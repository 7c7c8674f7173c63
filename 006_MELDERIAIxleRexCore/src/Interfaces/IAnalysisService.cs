/*
 * Contract for collecting grouped model items from a drawing and turning the groups into legend,
 * quantity and report tables. The tables go either to Excel files or into the drawing.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IAnalysisService
    {
        IEnumerable<IModelItemGroup> CollectModelItemGroups(IProgressHelper progressHelper);

        /// <summary>
        /// Overload that takes an explicit entity set; both overloads report through
        /// progressHelper.
        /// </summary>
        IEnumerable<IModelItemGroup> CollectModelItemGroups(IEnumerable<IEntity> entities, IProgressHelper progressHelper);

        void ExportLegendToExcel(IEnumerable<ITableModelItemGroup> lineGroups, IEnumerable<ITableModelItemGroup> hatchGroups, IEnumerable<ITableModelItemGroup> symbolGroups, string filePath, TableSettings tableSettings);

        void ExportQuantitiesToExcel(IEnumerable<ITableModelItemGroup> lineBasedGroups, IEnumerable<ITableModelItemGroup> areaBasedGroups, IEnumerable<ITableModelItemGroup> pointBasedGroups, string filePath, TableSettings tableSettings);

        /// <summary>
        /// Besides the returned factor, hands back a unit label through unitsDisplay.
        /// </summary>
        double GetScaleFactor(IDatabase database, int scale, out string unitsDisplay);

        /// <summary>
        /// The insert methods are asynchronous and take the drawing scale, the table settings and a
        /// rotation for placement.
        /// </summary>
        Task InsertLegendTable(IEnumerable<ITableModelItemGroup> lineGroups, IEnumerable<ITableModelItemGroup> hatchGroups, IEnumerable<ITableModelItemGroup> symbolGroups, int scale, TableSettings tableSettings, double rotation);

        Task InsertQuantitiesTable(IEnumerable<ITableModelItemGroup> lineBasedGroups, IEnumerable<ITableModelItemGroup> areaBasedGroups, IEnumerable<ITableModelItemGroup> pointBasedItemGroups, int scale, TableSettings tableSettings, double rotation);

        Task InsertReportAsTable(ICheckReport checkReport, int scale, TableSettings tableSettings, double rotation);
    }
}
