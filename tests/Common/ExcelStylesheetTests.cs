/*
 * Checks that ExcelDocument's stylesheet keeps a repeated font only once and stays consistent. It
 * adds the same Arial font twice, then makes a Verdana cell format, saves, and reopens the file
 * with the Open XML SDK. The new format's FontId must point at a Verdana font, and the Fonts count
 * attribute must equal the number of font elements.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MELDERIA.Desktop.Common.Excel;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Common;

public class ExcelStylesheetTests
{
    // A font added twice is kept once, so a cell format made afterwards points at its own font.
    [Fact]
    public void FontAddedTwice_LeavesLaterCellFormatsOnTheirOwnFont()
    {
        // A GUID in the name keeps the temp workbook apart from any other run.
        var file = Path.Combine(Path.GetTempPath(), "ixlerex-styles-" + Guid.NewGuid().ToString("N") + ".xlsx");
        uint format;
        try
        {
            using (var document = new ExcelDocument(file, "Calibri", 11, 11, "None", "None"))
            {
                document.Stylesheet.AddFont(14, "Arial", 1, 2, false);
                document.Stylesheet.AddFont(14, "Arial", 1, 2, false);
                format = document.Stylesheet.GetCreateCellFormat("Verdana", 9, false, "None", "None", false);
                document.Save();
            }

            using var read = SpreadsheetDocument.Open(file, false);
            var stylesheet = read.WorkbookPart.WorkbookStylesPart.Stylesheet;
            var fonts = stylesheet.Fonts.Elements<Font>().ToList();
            // The format index returned by GetCreateCellFormat is its position among the cell
            // formats.
            var fontId = (int)stylesheet.CellFormats.Elements<CellFormat>().ElementAt((int)format).FontId.Value;
            Assert.Equal("Verdana", fonts[fontId].GetFirstChild<FontName>().Val.Value);
            Assert.Equal((uint)fonts.Count, stylesheet.Fonts.Count.Value);
        }
        finally
        {
            // The workbook is deleted even when an assertion fails.
            File.Delete(file);
        }
    }
}
