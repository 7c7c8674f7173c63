/*
 * Describes one PDF table column: header, width, right alignment, a cell value selector and a
 * per-item validity check, all settable.
 */
using System;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IPdfTableColumnDefinition<T>
    {
        bool AlignRight { get; set; }

        string ColumnHeader { get; set; }

        Func<T, object> GetCellValue { get; set; }

        Func<T, bool> IsCellValid { get; set; }

        int Width { get; set; }
    }
}
