/*
 * Holds one column's definition for TableWrapper: its header, its width and alignment, and the
 * selectors that give an item's cell value and an optional color.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.Interfaces.Models;
using System;

namespace MELDERIA.IxleRex.AutoCADWrappers.Tables
{
    public class TableColumnWrapper<T> : ITableColumn<T>
    {
        /// <summary>
        /// The width argument comes before the color selector. getCellColor may be null, and
        /// TableWrapper then leaves the cell's content color unset.
        /// </summary>
        public TableColumnWrapper(ITableHeader header, Func<T,object> getCellDisplayValue, double width, Func<T, IEntityColor> getCellColor, TableCellAlignment contentAlignment)
        {
            Header = header;
            GetCellValue = getCellDisplayValue;
            GetCellColor = getCellColor;
            ContentAlignment = contentAlignment;
            Width = width;
        }
        public ITableHeader Header {get;}
        public Func<T, object> GetCellValue { get; }
        public Func<T, IEntityColor> GetCellColor { get; }
        public TableCellAlignment ContentAlignment { get; }
        public double Width { get; }
    }
}
