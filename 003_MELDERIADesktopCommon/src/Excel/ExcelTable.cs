/*
 * Holds the column definitions of a row type as a list that is copied once, at construction.
 */
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Excel;

public class ExcelTable<T> : IExcelTable<T>
{
    public ExcelTable(IEnumerable<IExcelColumnDefinition<T>> columns)
    {
        Columns = columns.ToList();
    }

    public IEnumerable<IExcelColumnDefinition<T>> Columns { get; }
}
