/*
 * Exposes the column definitions that describe how each row of T becomes spreadsheet columns.
 */
using System.Collections.Generic;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IExcelTable<T>
{
    IEnumerable<IExcelColumnDefinition<T>> Columns { get; }
}
