/*
 * Checks the PDF report writer end to end. The report is written inside a separate application
 * domain and then reopened with PdfSharp to check its title, page count and fonts. The writing
 * callback gets the target path from domain data, so SetData must come before DoCallBack. The
 * domain is unloaded before the parent opens the file.
 */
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
        // A GUID-based name keeps repeated or parallel runs from sharing a file. The finally block
        // deletes it even when an assertion fails.
        var file = Path.Combine(Path.GetTempPath(), "ixlerex-report-" + Guid.NewGuid().ToString("N") + ".pdf");
        // The report registers the code-page provider for the whole process. Its .NET Framework
        // build calls into Windows, so under Mono Encoding.GetEncoding(0), and with it the
        // HttpListener other tests use, would fail afterwards: the report is written in its own domain.
        var domain = AppDomain.CreateDomain("pdf-report", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.SetData("file", file);
            domain.DoCallBack(WriteReport);
            AppDomain.Unload(domain);

            using var read = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            Assert.Equal("Check report", read.Info.Title);
            // The 150 table rows are expected to run past two pages. On failure, the message
            // reports the actual count.
            Assert.True(read.PageCount > 2, $"only {read.PageCount} pages");
            var fonts = read.Pages[0].Resources.Elements.GetDictionary("/Font");
            // Each font resource entry is an indirect reference, and the /BaseFont name sits in
            // the dictionary it points to. Finding both a bold and a non-bold name shows that the
            // bold line and the plain text each got their own font.
            var baseFonts = fonts.Elements.Values.Select(v => ((PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)v).Value).Elements.GetName("/BaseFont")).ToList();
            Assert.Contains(baseFonts, f => f.Contains("Bold"));
            Assert.Contains(baseFonts, f => !f.Contains("Bold"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static void WriteReport()
    {
        var factory = new DocumentFactory();
        // DoCallBack takes a parameterless static method, so the path travels through the domain's
        // data slot instead of an argument.
        var pdf = factory.CreatePdf(null, (string)AppDomain.CurrentDomain.GetData("file"), "Check report", true, true);
        pdf.AddTitle("Report");
        pdf.AddText("Checked", newLine: true, bold: true);
        pdf.AddText("Layers");
        pdf.AddText("Yes", 120, true);
        var columns = new[]
        {
            factory.CreatePdfTableColumn<int>("Layer", 250, i => $"N-WE-LAYER_{i}-G"),
            factory.CreatePdfTableColumn<int>("Color", 50, i => new EntityColor(0, 255, i, 0, true), i => i % 2 == 0, true),
        };
        // Enumerable.Range(0, 150) yields rows 0 to 149, each rendered by the column lambdas. For
        // example, row 7 gives N-WE-LAYER_7-G in the first column.
        pdf.AddTable(columns, Enumerable.Range(0, 150), 5);
        // Saving writes to the path given to CreatePdf. The parent domain reads the file only
        // after this domain is unloaded.
        pdf.SaveDocument();
    }
}
