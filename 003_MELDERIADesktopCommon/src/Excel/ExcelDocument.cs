/*
 * Builds an OpenXML spreadsheet package. The constructor creates the file, the workbook and its
 * Sheets list, and the stylesheet, and registers the header cell format. Each AddTable call adds
 * one worksheet part and registers it in the shared Sheets list. Every cell takes its format from
 * the stylesheet's GetCreateCellFormat: the header format once in the constructor, and a data
 * format once per data cell. Save writes the workbook, the styles and the package, and Dispose
 * closes the package.
 */
using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MELDERIA.Desktop.Common.Excel.Styles;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.Desktop.Common.Excel;

/// <summary>
/// An .xlsx workbook created at the file path; each AddTable writes one sheet with a styled header
/// row and one row per item. Numeric columns are written as numbers, all others as text.
/// </summary>
public class ExcelDocument : IExcelDocument
{
    private readonly SpreadsheetDocument _document;
    private readonly WorkbookPart _workbookPart;
    private readonly Sheets _sheets;
    private readonly string _fontName;
    private readonly int _fontSize;
    private readonly uint _headerFormatId;

    public ExcelDocument(string filePath, string fontName, int headerFontSize, int fontSize, string headerFillName,
        string headerBorder)
    {
        _fontName = fontName;
        _fontSize = fontSize;
        _document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);
        _workbookPart = _document.AddWorkbookPart();
        _workbookPart.Workbook = new Workbook();
        // AddTable appends one Sheet entry per worksheet to this Sheets element, so it is created
        // once here.
        _sheets = _workbookPart.Workbook.AppendChild(new Sheets());
        Stylesheet = new ExcelStylesheet(_workbookPart, fontName, fontSize);
        // The header format id is fetched once and reused for every header cell of every sheet.
        _headerFormatId = Stylesheet.GetCreateCellFormat(fontName, headerFontSize, true, headerFillName, headerBorder, false);
    }

    public IExcelStylesheet Stylesheet { get; }

    public bool AddTable<T>(IExcelTable<T> table, IEnumerable<T> data, string sheetName)
    {
        try
        {
            // The columns are materialized once so that the header and every row walk the same
            // list in the same order.
            var columns = table.Columns.ToList();
            var worksheetPart = _workbookPart.AddNewPart<WorksheetPart>();
            var sheetData = new SheetData();
            // OpenXML column numbers are 1-based, so column i covers only the range i+1 to i+1;
            // the first definition sets the width of column 1.
            var columnWidths = new Columns(columns.Select((c, i) => new Column
            {
                Min = (uint)(i + 1), Max = (uint)(i + 1), Width = c.Width, CustomWidth = true
            }));

            var header = new Row { RowIndex = 1 };
            header.Append(columns.Select(c => CreateTextCell(c.Name, _headerFormatId)));
            sheetData.Append(header);

            // The header takes row 1 and the pre-increment below starts the data at row 2; three
            // items fill rows 2, 3 and 4.
            uint rowIndex = 1;
            // A null data sequence gives a sheet that holds only the header row.
            foreach (var item in data ?? Enumerable.Empty<T>())
            {
                var row = new Row { RowIndex = ++rowIndex };
                // Whether a cell is numeric depends on the column's declared type, not on the
                // runtime value.
                row.Append(columns.Select(c => CreateCell(c.GetValue(item), IsNumeric(c.DataType))));
                sheetData.Append(row);
            }

            // Columns is placed before SheetData because the worksheet schema requires the column
            // widths to come first.
            worksheetPart.Worksheet = new Worksheet(columnWidths, sheetData);
            _sheets.Append(new Sheet
            {
                Id = _workbookPart.GetIdOfPart(worksheetPart),
                SheetId = (uint)_sheets.ChildElements.Count + 1,
                Name = sheetName
            });
            return true;
        }
        catch (Exception ex)
        {
            // Any failure is logged with the sheet name and reported as false; the doubled braces
            // leave a {0} placeholder for the logger.
            Logger.LogException(ex, $"Sheet {sheetName} could not be added to the Excel document: {{0}}");
            return false;
        }
    }

    public void Save()
    {
        _workbookPart.Workbook.Save();
        // This needs a styles part on the workbook. The stylesheet is saved on its own because
        // saving the workbook does not cover it.
        _workbookPart.WorkbookStylesPart.Stylesheet.Save();
        _document.Save();
    }

    public void Dispose()
    {
        _document.Dispose();
    }

    private Cell CreateCell(object value, bool numeric)
    {
        if (numeric && value != null)
        {
            // Numbers are written with the invariant culture, so 1234.5 is stored as "1234.5"
            // under every locale.
            var formatId = Stylesheet.GetCreateCellFormat(_fontName, _fontSize, false, string.Empty, string.Empty, true);
            return new Cell
            {
                DataType = CellValues.Number,
                CellValue = new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture)),
                StyleIndex = formatId
            };
        }

        // Non-numeric values and nulls become text; a null value gives an empty text cell.
        return CreateTextCell(value?.ToString() ?? string.Empty,
            Stylesheet.GetCreateCellFormat(_fontName, _fontSize, false, string.Empty, string.Empty, false));
    }

    /// <summary>
    /// Inline strings keep the text inside the cell, so no shared string table is needed.
    /// </summary>
    private static Cell CreateTextCell(string text, uint formatId) => new()
    {
        DataType = CellValues.InlineString,
        InlineString = new InlineString(new Text(text)),
        StyleIndex = formatId
    };

    private static bool IsNumeric(Type type)
    {
        // Nullable types are unwrapped first, so an int? column is written as numbers like an int
        // column.
        type = Nullable.GetUnderlyingType(type) ?? type;
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                return true;
            // Types such as bool, char, DateTime and string fall through to text cells.
            default:
                return false;
        }
    }
}
