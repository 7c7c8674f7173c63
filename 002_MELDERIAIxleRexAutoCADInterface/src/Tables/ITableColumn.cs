/*
 * Column description for ITable<T>: header, width and content alignment, plus per-row functions
 * that give each cell's value and colour.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Tables
{
    public interface ITableColumn<T>
    {
        ITableHeader Header { get; }
        Func<T, object> GetCellValue { get; }
        Func<T, IEntityColor> GetCellColor { get; }
        TableCellAlignment ContentAlignment { get; }
        double Width { get; }
    }
}
