/*
 * Header cell of a table column: text, alignment and colour.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADInterface.Tables
{
    public interface ITableHeader
    {
        string Value { get; }
        TableCellAlignment CellAlignment { get; }
        IEntityColor Color { get; }
    }
}
