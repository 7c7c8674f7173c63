/*
 * Builds Excel and PDF reporting objects. An Excel column pairs a name and width with a selector
 * from a row of type TTable to a cell value, and a table is made from a set of such columns for
 * one row type. PDF table columns work the same way, with an optional per-cell validity check and
 * right alignment off by default.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using System;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IDocumentFactory
    {
        IExcelColumnDefinition<TTable> CreateExcelColumnDefinition<TTable, TColumn>(string name, int width, Func<TTable, TColumn> getValue);

        /// <summary>
        /// Header fill and border fall back to their defaults when omitted.
        /// </summary>
        IExcelDocument CreateExcelDocument(string filePath, string fontName, int headerFontSize, int fontSize, string headerFillName = "None", string headerBorder = "None");

        IExcelTable<T> CreateExcelTable<T>(IEnumerable<IExcelColumnDefinition<T>> columns);

        IPdfDocument CreatePdf(IColorUtils colorUtils, string fileName, string title, bool useLandScapePages, bool addPageNumbers, IPdfImage imageFrontPageHeader = null, IPdfImage imagePageHeader = null);

        IPdfImage CreatePdfImage(string filePath, double width, double height);

        IPdfTableColumnDefinition<T> CreatePdfTableColumn<T>(string columnHeader, int width, Func<T, object> getCellValue, bool alignRight = false);

        IPdfTableColumnDefinition<T> CreatePdfTableColumn<T>(string columnHeader, int width, Func<T, object> getCellValue, Func<T, bool> isCellValid, bool alignRight = false);
    }
}
