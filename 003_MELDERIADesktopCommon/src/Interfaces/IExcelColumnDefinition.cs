/*
 * Describes one column for rows of TTable: name, width, data type and a function reading the row's
 * value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IExcelColumnDefinition<TTable>
{
    [NotNull] string Name { get; }
    int Width { get; }
    Type DataType { get; }
    Func<TTable, object> GetValue { get; }
}
