/*
 * Runs the quantity take-off and the legend from start to finish over a small fixed drawing. Fill
 * writes two lines, a closed polyline and six block references. CreateAnalysis builds the analysis
 * view model on a TestProgram that each test opens on the shared server. Each test then runs a
 * command, places the result table, waits for it through Wait, reads the table back with Tables
 * and reads the exported workbook with Workbook. The selection test calls the program's selection
 * handler and analysis service directly instead, after handing program.Answer the objects to pick.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Analysis;
using MELDERIA.IxleRex.ViewModels.Utils;
using Xunit;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace MELDERIA.IxleRex.Tests.Analysis;

// The quantity take-off and the legend start at AnalysisViewModel (built as ViewModelFactory.CreateIxleRexViewModel
// builds it; the panel view model around it holds maps that can't load here). Its preview blocks are drawing blocks, so
// they run as well.
[Collection("IXLEREX_SERVER")]
public class AnalysisJobTests
{
    /// <summary>
    /// xUnit passes this to the constructor through the IXLEREX_SERVER collection, and each test
    /// builds its own TestProgram on it.
    /// </summary>
    private readonly LocalServer _server;

    public AnalysisJobTests(LocalServer server) => _server = server;

    // Two cable lines (30 and 10 units), one closed grass area of 10 x 4 m, and on a symbol layer four blocks of one
    // symbol and two of another; returns the lines' handles.
    internal static long[] Fill(TestProgram program)
    {
        var database = program.Document.Database;
        using var transaction = program.Document.StartTransaction();
        // Both lines go on this layer (colour index 9, weight 0.25), so the take-off groups them
        // into one line row: count 2, length 30 + 10 = 40.
        var cable = new LayerProperties(0, "WE", "N-WE-WE-RIJBAAN-G", EntityColor.ByIndex(9), "CONTINUOUS", 0.25, null);
        var a = program.EntityFactory.CreateLine(transaction, database, new Coordinate(0, 0), new Coordinate(30, 0), cable);
        var b = program.EntityFactory.CreateLine(transaction, database, new Coordinate(0, 5), new Coordinate(0, 15), cable);
        // The polyline below is given no layer properties; the legend test expects it on this berm
        // layer, made current here.
        database.SetCurrentLayer(transaction, "N-WE-WE-BERM-G", EntityColor.ByIndex(3), "CONTINUOUS", 0.18);
        // The fifth coordinate repeats the first to close the 10 x 4 outline.
        program.EntityFactory.CreatePolyline(program.Document, transaction,
            new ICoordinate[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(10, 4), new Coordinate(0, 4), new Coordinate(0, 0) }, null);
        // This layer is made current before the commit; the block references added below get no
        // layer of their own, and the point keys asserted later expect them here.
        database.SetCurrentLayer(transaction, "N-WA-RI-PUT-S", EntityColor.ByIndex(30), "CONTINUOUS", 0.25);
        transaction.Commit();

        // The block definitions and references go in through the AutoCAD API on the drawing's own
        // database, after the wrapper transaction has committed.
        var db = program.Drawing.Database;
        using var native = db.TransactionManager.StartTransaction();
        var blocks = (BlockTable)native.GetObject(db.BlockTableId, OpenMode.ForWrite);
        var model = (BlockTableRecord)native.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        foreach (var (name, count) in new[] { ("RI-PUT_ROND", 4), ("RI-PUT_VIERKANT", 2) })
        {
            // Each name gets a new definition holding one circle of radius 0.5 at its origin.
            var definition = new BlockTableRecord { Name = name };
            var id = blocks.Add(definition);
            definition.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 0.5));
            // References sit on y = 20 at x = 0, 2, 4, 6 for the first name and x = 0, 2 for the
            // second, 4 + 2 = 6 in all.
            for (var i = 0; i < count; i++) model.AppendEntity(new BlockReference(new Point3d(i * 2, 20, 0), id));
        }

        native.Commit();
        // The 30-unit line comes first and the 10-unit line second; the selection test picks index
        // 1.
        return new[] { a.Handle, b.Handle };
    }

    /// <summary>
    /// The same MessageHandler singleton feeds both services and the view model, and the three
    /// settings sections come from the program's settings.
    /// </summary>
    internal static AnalysisViewModel CreateAnalysis(TestProgram program) => new(
        program.ServiceFactory.GetCreateAnalysisService(MessageHandler.Instance),
        program.ServiceFactory.GetCreateCheckerService(MessageHandler.Instance), program.Dialogs, program.DocumentManager,
        program.SelectionHandler, program.ViewModelFactory, program.Settings.GeneralSettings, program.Settings.TableSettings,
        program.Settings.CheckerSettings, MessageHandler.Instance);

    // The tables in model space, each as its layer and the texts of its cells.
    internal static List<(string Layer, List<string> Cells)> Tables(TestProgram program)
    {
        var db = program.Drawing.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
        // Cells are read row by row, columns within a row, and a cell with no value gives null in
        // the list.
        return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Table>()
            .Select(t => (t.Layer, Enumerable.Range(0, t.NumRows).SelectMany(r => Enumerable.Range(0, t.NumColumns).Select(c => t.Cells[r, c].Value?.ToString())).ToList()))
            .ToList();
    }

    // The commands that place tables or run the checker return at their first await; this waits for them (30 s at most).
    internal static void Wait(Func<bool> done)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!done() && DateTime.UtcNow < deadline) Thread.Sleep(20);
        // done() is checked once more, so a command that ends right at the deadline still passes.
        Assert.True(done(), "timed out");
    }

    // Sheet name and rows of each sheet.
    internal static List<(string Name, List<string[]> Rows)> Workbook(string path)
    {
        using var read = SpreadsheetDocument.Open(path, false);
        var part = read.WorkbookPart;
        // This is null when the workbook has no shared-string part.
        var strings = part.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
        // A shared-string cell holds an index into that table, so text "3" gives the fourth
        // string; other cells give their own text.
        string Text(Cell c) => c.DataType?.Value == CellValues.SharedString ? strings[int.Parse(c.InnerText)] : c.InnerText;
        // Only cells written in the XML are read, so a row array is not padded for skipped
        // columns.
        return part.Workbook.Sheets.Elements<Sheet>().Select(s => (s.Name.Value, ((WorksheetPart)part.GetPartById(s.Id)).Worksheet
            .GetFirstChild<SheetData>().Elements<Row>().Select(r => r.Elements<Cell>().Select(Text).ToArray()).ToList())).ToList();
    }

    [Fact]
    public void QuantityTakeOff_OfAllObjects_IsPlacedAsTableAndExportedToExcel()
    {
        using var program = new TestProgram(_server);
        Fill(program);
        var analysis = CreateAnalysis(program);

        // The analysis covers every object in the drawing, and its result lands in
        // QuantitiesResults.
        analysis.CommandRunQuantitiesAnalysis.Execute(null);
        var results = analysis.QuantitiesResults;
        results.CommandPlaceTable.Execute(null);
        Wait(() => results.CommandPlaceTable.CanExecute(null));
        var xlsx = Path.Combine(program.Folder, "quantities.xlsx");
        // The save-file answer is queued before the export runs, so the workbook is written to
        // this path.
        program.Dialogs.Files.Enqueue(xlsx);
        results.CommandExportToExcel.Execute(null);

        var line = Assert.Single(results.LineBased);
        Assert.Equal(2, line.Count);
        // N2 uses the current culture, so the expected text is built the same way, such as "40.00"
        // under en-US.
        Assert.Equal(40d.ToString("N2"), line.TotalLength);
        // The one area row is the 10 x 4 polyline; its total of 40 is expected as 40,000,000, a
        // factor of 1,000,000.
        Assert.Equal(40000000d.ToString("N2"), Assert.Single(results.AreaBased).TotalArea);
        // Point keys join layer and block name with a colon, in this order, with counts 4 and 2.
        Assert.Equal(new[] { ("N-WA-RI-PUT-S:RI-PUT_ROND", 4), ("N-WA-RI-PUT-S:RI-PUT_VIERKANT", 2) }, results.PointBased.Select(p => (p.Key, p.Count)));
        // Each line and point row must have a preview block drawn; area rows are not checked.
        Assert.All(results.LineBased.Concat(results.PointBased), r => Assert.True(r.ImageBlockHandle > 0));
        var table = Assert.Single(Tables(program));
        // The table goes on the legend layer, not on the symbol layer left current by Fill.
        Assert.Equal("X-XX-AL-LEGENDA-G", table.Layer);
        Assert.Contains(line.Description, table.Cells);
        Assert.Contains(40d.ToString("N2"), table.Cells);
        Assert.All(results.PointBased, p => Assert.Contains(p.Description, table.Cells));
        var sheets = Workbook(xlsx);
        // The sheets come in the order line, area, point, each with a header row, so row 1 is the
        // first data row.
        Assert.Equal(3, sheets.Count);
        Assert.Equal(new[] { line.Description, "2", 40d.ToString("N2") }, sheets[0].Rows[1]);
        // The area sheet holds the header plus the single polyline row.
        Assert.Equal(2, sheets[1].Rows.Count);
        Assert.Equal(results.PointBased.Select(p => new[] { p.Description, p.Count.ToString() }), sheets[2].Rows.Skip(1).Select(r => r.Take(2).ToArray()));
    }

    // Selection mode prompts through Resource.GetTranslatedValueByKey, whose body touches WPF, so this rule starts below
    // the view model: the program's SelectionHandler and AnalysisService.
    [Fact]
    public void QuantityTakeOff_OfTheSelection_CountsOnlyTheSelectedObjects()
    {
        using var program = new TestProgram(_server);
        var lines = Fill(program);
        // Only the 10-unit line's object id is given as the answer to the selection prompt.
        program.Answer(new[] { program.Drawing.Database.GetObjectId(false, new Handle(lines[1]), 0) });

        var selection = program.SelectionHandler.MakeSelection("select");
        var groups = program.ServiceFactory.GetCreateAnalysisService(MessageHandler.Instance)
            .CollectModelItemGroups(selection, new ProgressHelper(MessageHandler.Instance)).ToList();

        // Only the selected line is counted, so the group has count 1 and length 10 instead of 40.
        var line = Assert.Single(groups);
        Assert.Equal(1, line.Count);
        Assert.Equal(10, line.TotalLength);
    }

    [Fact]
    public void Legend_GroupsByLayer_IsPlacedAsTableAndExportedToExcel()
    {
        using var program = new TestProgram(_server);
        Fill(program);
        var analysis = CreateAnalysis(program);

        analysis.CommandRunLegendAnalysis.Execute(null);
        var legend = analysis.Legend;
        legend.CommandPlaceTable.Execute(null);
        Wait(() => legend.CommandPlaceTable.CanExecute(null));
        var xlsx = Path.Combine(program.Folder, "legend.xlsx");
        program.Dialogs.Files.Enqueue(xlsx);
        legend.CommandExportToExcel.Execute(null);

        // The legend run leaves the take-off result unset.
        Assert.Null(analysis.QuantitiesResults);
        // The berm layer is expected before the cable layer, though the cable lines were drawn
        // first.
        Assert.Equal(new[] { "N-WE-WE-BERM-G", "N-WE-WE-RIJBAAN-G" }, legend.Lines.Select(l => l.Key));
        // One symbol for each of the two block names.
        Assert.Equal(2, legend.Symbols.Count());
        var table = Assert.Single(Tables(program));
        Assert.All(legend.Lines.Concat(legend.Symbols), l => Assert.Contains(l.Description, table.Cells));
        var sheets = Workbook(xlsx);
        // The first column of the line sheet, below the header, lists each line's description in
        // legend order.
        Assert.Equal(legend.Lines.Select(l => l.Description), sheets[0].Rows.Skip(1).Select(r => r[0]));
    }
}
