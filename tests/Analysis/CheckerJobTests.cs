/*
 * Drives the NLCS checker end to end against a drawing with known faults, through the analysis
 * view model and directly through the checker service. Every test builds its drawing with Fill and
 * then checks one outcome: the summary counts, the repair, a layer-only repair, a check of
 * selected objects, the PDF export, or the report table placed in the drawing. Commands run
 * asynchronously, so each test waits for a visible end state (a flag, a second details window, a
 * readable file, an enabled command) before it asserts.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Analysis;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;
using PdfSharp.Pdf.IO;
using Xunit;
using static MELDERIA.IxleRex.Tests.Analysis.AnalysisJobTests;

namespace MELDERIA.IxleRex.Tests.Analysis;

// The check, its repair, the PDF report and the report table start at AnalysisViewModel's CommandRunChecker, as the
// analysis tab does; the details window is the view model that TestDialogs receives in OpenModal_NlcsReportDetails.
[Collection("IXLEREX_SERVER")]
public class CheckerJobTests
{
    /// <summary>
    /// Good is a layer name that passes the check; Bad is the layer that Fill gives a colour other
    /// than NLCS expects, and Colors reads it back.
    /// </summary>
    private const string Good = "N-WE-WE-RIJBAAN-G", Bad = "N-WE-WE-FIETSPAD-G";
    private readonly LocalServer _server;

    /// <summary>
    /// xUnit passes in the LocalServer fixture of the IXLEREX_SERVER collection; every test in the
    /// class shares it.
    /// </summary>
    public CheckerJobTests(LocalServer server) => _server = server;

    // A line on a layer that follows NLCS, a line on a layer with a wrong colour (3, NLCS says 1) and a polyline on
    // that layer with a colour of its own (5), a text drawn ByLayer on an NLCS text layer, a text style named outside
    // NLCS and the NLCS text style that the program loads itself. Returns the handles of the good line and of the polyline.
    private static long[] Fill(TestProgram program)
    {
        var database = program.Document.Database;
        using var transaction = program.Document.StartTransaction();
        // The layer colour here (9) is the one passed for the passing layer, so it is not checked
        // against colour 1.
        var good = program.EntityFactory.CreateLine(transaction, database, new Coordinate(0, 0), new Coordinate(30, 0),
            new LayerProperties(0, "WE", Good, EntityColor.ByIndex(9), "CONTINUOUS", 0.25, null));
        program.EntityFactory.CreateLine(transaction, database, new Coordinate(0, 5), new Coordinate(30, 5),
            new LayerProperties(0, "WE", Bad, EntityColor.ByIndex(3), "CONTINUOUS", 0.25, null));
        var own = program.EntityFactory.CreatePolyline(program.Document, transaction,
            new ICoordinate[] { new Coordinate(0, 10), new Coordinate(10, 10) }, null, EntityColor.ByIndex(5));
        // Making the text layer current before CreateLabel places the label on it, drawn ByLayer.
        database.SetCurrentLayer(transaction, "N-WE-WE-TEKST-T18", EntityColor.ByIndex(7), "CONTINUOUS", 0.18);
        program.EntityFactory.CreateLabel(program.Document, transaction, new Coordinate(0, 15), "Rijbaan", 0, 1.8, false);
        transaction.Commit();
        // The two text styles are made after the commit, outside the transaction that created the
        // entities.
        database.GetCreateTextStyleRecord(new TextStyle("MIJN-TEKST", 1, "2.5", false, "mm", false, 0, 2.5, "isocp"), false);
        program.Document.LoadTextStyle("ISO", 1000, "T25", false, false).GetAwaiter().GetResult();
        return new[] { good.Handle, own.Handle };
    }

    /// <summary>
    /// CreateAnalysis and Wait come from AnalysisJobTests through the static using. The command
    /// returns before the check ends, so HasRunChecker is awaited.
    /// </summary>
    private static AnalysisViewModel RunChecker(TestProgram program)
    {
        var analysis = CreateAnalysis(program);
        analysis.Checker_IncludeDefaults = false;
        analysis.CommandRunChecker.Execute(null);
        Wait(() => analysis.HasRunChecker);
        return analysis;
    }

    /// <summary>
    /// Each check opens its own details window, so the count of opened details view models tells
    /// how many checks have reported.
    /// </summary>
    private static ICheckReportDetailsViewModel[] Details(TestProgram program) => program.Dialogs.Opened.OfType<ICheckReportDetailsViewModel>().ToArray();

    /// <summary>
    /// Reads both colours in a fresh read-only transaction on the drawing's database, after any
    /// commit by the code under test. Index 256 is ByLayer.
    /// </summary>
    private static (short Layer, short Polyline) Colors(TestProgram program, long polyline)
    {
        var db = program.Drawing.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var layer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))[Bad], OpenMode.ForRead);
        var entity = (Entity)tr.GetObject(db.GetObjectId(false, new Handle(polyline), 0), OpenMode.ForRead);
        return (layer.Color.ColorIndex, entity.Color.ColorIndex);
    }

    [Fact]
    public void Check_SendsTheDrawingToTheChecker_ShowsSummaryAndDetails_AndOpensProperties()
    {
        using var program = new TestProgram(_server);
        Fill(program);

        var summary = RunChecker(program).CheckReportSummary;
        summary.CommandOpenDetails.Execute(null);
        var details = Assert.Single(Details(program));
        details.CommandOpenProperties.Execute(null);

        Assert.Equal("5.0", summary.NlcsVersion);
        // Three layers are checked (Good, Bad, the text layer); only Bad fails, so 2 are correct.
        Assert.Equal((3, 2), (summary.NumberOfCheckedLayerItems, summary.NumberOfCorrectLayerItems));
        // Of the two lines, the polyline and the text, only the polyline with its own colour 5
        // fails.
        Assert.Equal((4, 3), (summary.NumberOfCheckedObjectItems, summary.NumberOfCorrectObjectItems));
        // MIJN-TEKST fails and the loaded ISO style passes.
        Assert.Equal((2, 1), (summary.NumberOfCheckedStyleItems, summary.NumberOfCorrectStyleItems));
        // The two repairable items are the Bad layer's colour and the polyline's own colour.
        Assert.Equal(2, details.NumberOfItemsToRepair);
        Assert.Contains("PROPERTIES\n", program.Drawing.PendingCommands);
    }

    [Fact]
    public void Repair_FixesLayersAndObjects_ThenChecksAgain()
    {
        using var program = new TestProgram(_server);
        var handles = Fill(program);
        var analysis = RunChecker(program);
        analysis.CheckReportSummary.CommandOpenDetails.Execute(null);

        Details(program)[0].CommandRunRepair.Execute(null);
        // The repair starts a new check, which opens a second details window; waiting for it means
        // the repair and the recheck are done.
        Wait(() => Details(program).Length == 2);

        // The Bad layer takes colour 1 and the polyline goes back to ByLayer (256).
        Assert.Equal(((short)1, (short)256), Colors(program, handles[1]));
        Assert.Equal(3, analysis.CheckReportSummary.NumberOfCorrectLayerItems);
        Assert.Equal(4, analysis.CheckReportSummary.NumberOfCorrectObjectItems);
        Assert.Equal(0, Details(program)[1].NumberOfItemsToRepair);
    }

    [Fact]
    public void Repair_OfLayersOnly_IsCommitted()
    {
        using var program = new TestProgram(_server);
        var handles = Fill(program);
        var checker = program.ServiceFactory.GetCreateCheckerService(MessageHandler.Instance);
        var report = checker.RunChecker(true, true, true, false, false).GetAwaiter().GetResult();

        // Only layer items are passed and the object list is empty, so the polyline must keep its
        // colour 5 while the layer is still changed to 1.
        checker.RunRepair(report.LayerItems, Enumerable.Empty<ICheckedObjectItem>(), true, true, true, new ProgressHelper(MessageHandler.Instance));

        Assert.Equal(((short)1, (short)5), Colors(program, handles[1]));
    }

    [Fact]
    public void Check_OfSelectedObjects_ChecksOnlyThoseObjectsAndTheirLayers()
    {
        using var program = new TestProgram(_server);
        var handles = Fill(program);
        var checker = program.ServiceFactory.GetCreateCheckerService(MessageHandler.Instance);

        // Only the polyline's handle is passed, so the report holds just that object and the one
        // layer it is on.
        var report = checker.RunChecker(true, true, false, false, false, new[] { handles[1] }).GetAwaiter().GetResult();

        var layer = Assert.Single(report.LayerItems);
        Assert.Equal(Bad, layer.LayerName);
        Assert.False(layer.IsValid);
        Assert.True(layer.CanBeFixed);
        var item = Assert.Single(report.ObjectItems);
        Assert.False(item.IsValidColor);
        Assert.True(item.CanBeFixed);
    }

    [Fact]
    public void ExportToPdf_WritesTheReport()
    {
        using var program = new TestProgram(_server);
        AutoCADInfo.Version = "2024"; // as IxleRexApplication sets it at start
        Fill(program);
        RunChecker(program).CheckReportSummary.CommandOpenDetails.Execute(null);
        var pdf = Path.Combine(program.Folder, "report.pdf");
        // The queued path is what the save-file dialog returns to the export command.
        program.Dialogs.Files.Enqueue(pdf);

        Details(program)[0].CommandExportToPdf.Execute(null);

        PdfSharp.Pdf.PdfDocument read = null;
        // The file may be absent or still being written; Open throws until it can be read, and the
        // wait retries until then.
        Wait(() =>
        {
            try { read = PdfReader.Open(pdf, PdfDocumentOpenMode.Import); return true; }
            catch (Exception) { return false; }
        });
        // The expected title is the resource key that the test's texts give back, followed by the
        // drawing's name.
        Assert.Equal("Analysis_Checker_Report_Title Drawing", read.Info.Title);
        Assert.True(read.PageCount >= 2, $"{read.PageCount} pages");
        // The checked parts are labelled layers, objects and styles, one row each.
        Assert.Equal(new[] { "Layers", "Objects", "Styles" }, program.Texts.Asked.Where(k => k.StartsWith("Analysis_Checker_Report_Pdf_Topics_"))
            .Take(3).Select(k => k.Substring("Analysis_Checker_Report_Pdf_Topics_".Length)));
        // Opening the report fails here (nothing opens a PDF on this machine); the view is still freed.
        Wait(() => !Details(program)[0].IsRunningExport);
    }

    [Fact]
    public void PlaceReport_InsertsTheCountsAsTable()
    {
        using var program = new TestProgram(_server);
        Fill(program);
        var summary = RunChecker(program).CheckReportSummary;

        summary.CommandPlaceCheckerReport.Execute(null);
        // The wait ends once the command can run again, which here means the table has been
        // placed.
        Wait(() => summary.CommandPlaceCheckerReport.CanExecute(null));

        var table = Assert.Single(Tables(program));
        Assert.Equal("X-XX-AL-LEGENDA-G", table.Layer);
        // The cells show correct over checked: 2/3 for layers and 3/4 for objects, and ❌ because
        // not all passed.
        Assert.Contains("2/3", table.Cells);
        Assert.Contains("3/4", table.Cells);
        Assert.Contains("❌", table.Cells);

        // The report table, now in model space, doesn't stop the next check.
        var again = program.ServiceFactory.GetCreateCheckerService(MessageHandler.Instance).RunChecker(true, true, true, false, false).GetAwaiter().GetResult();
        // The placed table is one more object in model space, so the new check counts one item
        // more than the summary.
        Assert.Equal(summary.NumberOfCheckedObjectItems + 1, again.ObjectItems.Count());
    }

    [Fact]
    public void PlaceReport_OfAnEmptyDrawing_Passes()
    {
        using var program = new TestProgram(_server);
        // With no Fill the drawing holds nothing to check.
        var summary = RunChecker(program).CheckReportSummary;

        summary.CommandPlaceCheckerReport.Execute(null);
        Wait(() => summary.CommandPlaceCheckerReport.CanExecute(null));

        Assert.Equal(0, summary.NumberOfCheckedObjectItems);
        // Zero checked objects still give a passing mark in the table.
        Assert.Contains("✔", Assert.Single(Tables(program)).Cells);
    }
}
