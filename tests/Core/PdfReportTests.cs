using System.IO;
using System.Linq;
using MELDERIA.IxleRex.Core.Services;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Core;

public class PdfReportTests
{
    [Fact]
    public void CreatePdf_WritesAReadableReportWhoseTableRunsOverPages()
    {
        var file = Path.Combine(Path.GetTempPath(), "ixlerex-report-" + Guid.NewGuid().ToString("N") + ".pdf");
        var factory = new DocumentFactory();
        try
        {
            var pdf = factory.CreatePdf(null, file, "Check report", true, true);
            pdf.AddTitle("Report");
            pdf.AddText("Checked", newLine: true, bold: true);
            pdf.AddText("Layers");
            pdf.AddText("Yes", 120, true);
            var columns = new[]
            {
                factory.CreatePdfTableColumn<int>("Layer", 250, i => $"N-WE-LAYER_{i}-G"),
                factory.CreatePdfTableColumn<int>("Color", 50, i => new EntityColor(0, 255, i, 0, true), i => i % 2 == 0, true),
            };
            pdf.AddTable(columns, Enumerable.Range(0, 150), 5);
            pdf.SaveDocument();

            using var read = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            Assert.Equal("Check report", read.Info.Title);
            Assert.True(read.PageCount > 2, $"only {read.PageCount} pages");
            var fonts = read.Pages[0].Resources.Elements.GetDictionary("/Font");
            var baseFonts = fonts.Elements.Values.Select(v => ((PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)v).Value).Elements.GetName("/BaseFont")).ToList();
            Assert.Contains(baseFonts, f => f.Contains("Bold"));
            Assert.Contains(baseFonts, f => !f.Contains("Bold"));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
