/*
 * Table style stored as a database object: separate text styles for the title, header and data
 * rows, cell margins, and a settable StyleHandle.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADInterface.Tables
{
    public interface ITableStyle : IDBObject
    {
        string Name { get; }
        ITableTextStyle TextStyleTitle { get; }
        ITableTextStyle TextStyleHeader { get; }
        ITableTextStyle TextStyleData { get; }
        double CellMarginHorizontal { get; }
        double CellMarginVertical { get; }

        long StyleHandle { get; set; }
    }
}
