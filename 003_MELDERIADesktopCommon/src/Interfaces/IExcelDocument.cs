/*
 * Disposable spreadsheet document exposing its stylesheet, saving, and adding a typed table of
 * rows to a named sheet.
 */
using System;
using System.Collections.Generic;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IExcelDocument : IDisposable
{
    IExcelStylesheet Stylesheet { get; }
    void Save();
    bool AddTable<T>(IExcelTable<T> table, IEnumerable<T> data, string sheetName);
}
