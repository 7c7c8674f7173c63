/*
 * Column header text with an alignment and a color. By default it is centred and has no color, and
 * a null color makes TableWrapper's unflipped table use the style's header text color.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADWrappers.Tables
{
    public class TableHeaderWrapper : ITableHeader
    {
        public TableHeaderWrapper(string displayValue, TableCellAlignment cellAlignment = TableCellAlignment.MiddleCenter, IEntityColor color = null)
        {
            Value = displayValue;
            CellAlignment = cellAlignment;
            Color = color;
        }
        public string Value { get; }
        public TableCellAlignment CellAlignment { get; }
        public IEntityColor Color { get; }
    }
}
