/*
 * Creates the PDF and Excel objects that callers reach only through interfaces; each method passes
 * its arguments unchanged to a concrete constructor and returns the new instance.
 */
using MELDERIA.Desktop.Common.Excel;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Utils.PdfUtils;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Services;

public class DocumentFactory : IDocumentFactory
{
    /// <summary>
    /// Both header images default to null and are handed to the wrapper as given.
    /// </summary>
    public IPdfDocument CreatePdf(
        IColorUtils colorUtils,
        string fileName,
        string title,
        bool useLandScapePages,
        bool addPageNumbers,
        IPdfImage? imageFrontPageHeader = null,
        IPdfImage? imagePageHeader = null) => new PdfDocumentWrapper(
        colorUtils,
        fileName,
        title,
        useLandScapePages,
        addPageNumbers,
        imageFrontPageHeader,
        imagePageHeader);

    public IPdfImage CreatePdfImage(string filePath, double width, double height) => new PdfImage(filePath, width, height);

    public IPdfTableColumnDefinition<T> CreatePdfTableColumn<T>(string columnHeader, int width, Func<T, object> getCellValue, bool alignRight = false) => new PdfTableColumnDefinition<T>(columnHeader, width, getCellValue, alignRight);
    /// <summary>
    /// Adds an isCellValid predicate, checked per row value; in both overloads cells are
    /// right-aligned only when alignRight is set.
    /// </summary>
    public IPdfTableColumnDefinition<T> CreatePdfTableColumn<T>(string columnHeader, int width, Func<T, object> getCellValue, Func<T, bool> isCellValid, bool alignRight = false) => new PdfTableColumnDefinition<T>(columnHeader, width, getCellValue, isCellValid, alignRight);

    /// <summary>
    /// The header fill and border are given by name, and both default to the string "None".
    /// </summary>
    public IExcelDocument CreateExcelDocument(string filePath, string fontName, int headerFontSize, int fontSize, string headerFillName = "None", string headerBorder = "None") => new ExcelDocument(filePath, fontName, headerFontSize, fontSize, headerFillName, headerBorder);

    public IExcelTable<T> CreateExcelTable<T>(IEnumerable<IExcelColumnDefinition<T>> columns) => new ExcelTable<T>(columns);

    /// <summary>
    /// TColumn types only the getter, while the result is typed by the row type alone, so columns
    /// of different value types fit one list for CreateExcelTable.
    /// </summary>
    public IExcelColumnDefinition<TTable> CreateExcelColumnDefinition<TTable, TColumn>(string name, int width, Func<TTable, TColumn> getValue) => new ExcelColumnDefinition<TTable, TColumn>(name, width, getValue);
}
