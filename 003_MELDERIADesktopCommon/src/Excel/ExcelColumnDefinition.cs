/*
 * Describes one spreadsheet column by header name, width and value type, with a getter that turns
 * each row's typed value into an object for writing.
 */
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Excel;

public class ExcelColumnDefinition<TTable, TColumn> : IExcelColumnDefinition<TTable>
{
    public ExcelColumnDefinition(string name, int width, Func<TTable, TColumn> getValue)
    {
        Name = name;
        Width = width;
        GetValue = row => getValue(row);
    }

    public string Name { get; }
    public int Width { get; }
    public Type DataType => typeof(TColumn);
    public Func<TTable, object> GetValue { get; }
}
