using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MELDERIA.Desktop.Common.Excel;
using MELDERIA.Desktop.Common.Interfaces;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Common;

public class ExcelDocumentTests
{
    private record Group(string Description, int Count);

    [Fact]
    public void AddTable_WritesAWorkbookThatReadsBackWithTheGivenRowsAndColumns()
    {
        var path = Path.Combine(Path.GetTempPath(), $"excel-{Guid.NewGuid():N}.xlsx");
        var columns = new IExcelColumnDefinition<Group>[]
        {
            new ExcelColumnDefinition<Group, string>("Omschrijving", 50, g => g.Description),
            new ExcelColumnDefinition<Group, int>("Aantal", 10, g => g.Count)
        };
        using (IExcelDocument document = new ExcelDocument(path, "Calibri", 12, 11, "WhiteSmoke", "None"))
        {
            var table = new ExcelTable<Group>(columns);
            Assert.True(document.AddTable(table, new[] { new Group("Kabel", 3), new Group("Leiding", 12) }, "Lijnen"));
            Assert.True(document.AddTable(table, new Group[0], "Symbolen"));
            document.Save();
        }

        try
        {
            using var read = SpreadsheetDocument.Open(path, false);
            var workbookPart = read.WorkbookPart;
            var sheets = workbookPart.Workbook.Sheets.Elements<Sheet>().ToList();
            Assert.Equal(new[] { "Lijnen", "Symbolen" }, sheets.Select(s => s.Name.Value));

            var worksheet = ((WorksheetPart)workbookPart.GetPartById(sheets[0].Id)).Worksheet;
            var rows = worksheet.GetFirstChild<SheetData>().Elements<Row>()
                .Select(r => r.Elements<Cell>().Select(CellText).ToArray()).ToList();
            Assert.Equal(new[] { "Omschrijving", "Aantal" }, rows[0]);
            Assert.Equal(new[] { "Kabel", "3" }, rows[1]);
            Assert.Equal(new[] { "Leiding", "12" }, rows[2]);
            Assert.Equal(3, rows.Count);

            var countCell = worksheet.Descendants<Row>().ElementAt(1).Elements<Cell>().ElementAt(1);
            Assert.Equal(CellValues.Number, countCell.DataType.Value);
            Assert.Equal(new[] { 50d, 10d }, worksheet.Descendants<Column>().Select(c => c.Width.Value));

            // The header format is bold and filled, and lives in the workbook's stylesheet.
            var headerStyle = worksheet.Descendants<Row>().First().Elements<Cell>().First().StyleIndex.Value;
            var stylesheet = workbookPart.WorkbookStylesPart.Stylesheet;
            var format = stylesheet.CellFormats.Elements<CellFormat>().ElementAt((int)headerStyle);
            Assert.NotNull(stylesheet.Fonts.Elements<Font>().ElementAt((int)format.FontId.Value).Bold);
            Assert.NotEqual(0u, format.FillId.Value);

            var emptySheet = ((WorksheetPart)workbookPart.GetPartById(sheets[1].Id)).Worksheet;
            Assert.Single(emptySheet.Descendants<Row>());
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static string CellText(Cell cell) =>
        cell.DataType?.Value == CellValues.InlineString ? cell.InlineString.InnerText : cell.CellValue?.Text;
}
