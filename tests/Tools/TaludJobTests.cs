/*
 * Drives the slope-hatching job end to end against the shared local server and checks what it
 * leaves in model space. Each test builds its own TestProgram and draws a top curve and a bottom
 * curve with PickCurves, which also queues their object ids as the answers to the job's two line
 * prompts. Insert then runs the service and blocks until it finishes. The results are read back
 * either through Blocks or directly from the drawing's database.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Tools;

// The slope hatching starts at TaludService.Insert, which ToolsViewModel.CommandInsert awaits: ToolsViewModel can't
// load under Mono (its DecimalTextBoxViewModel overrides a method that names WPF's TextCompositionEventArgs).
[Collection("IXLEREX_SERVER")]
public class TaludJobTests
{
    /// <summary>
    /// The collection's shared server. Handing it to TestProgram sets IXLEREX_SERVER before the
    /// program is built.
    /// </summary>
    private readonly LocalServer _server;

    public TaludJobTests(LocalServer server) => _server = server;

    // Draws the curves (in metres) and answers the top and bottom line prompts with them; the prompt after that is cancelled.
    private static void PickCurves(TestProgram program, ICoordinate[] top, ICoordinate[] bottom)
    {
        using (var transaction = program.Document.StartTransaction())
        {
            // The top curve is drawn first and the bottom second, matching the order in which the
            // job prompts for them.
            var ids = new[] { top, bottom }.Select(c => program.EntityFactory.CreatePolyline(program.Document, transaction, c, null).Handle).ToList();
            transaction.Commit();
            // The handles are turned back into ObjectIds, because the prompt answers must be
            // drawing object ids.
            program.Answer(ids.Select(h => (object)program.Drawing.Database.GetObjectId(false, new Handle(h), 0)).ToArray());
        }
    }

    private static void Insert(TestProgram program)
    {
        // Insert returns a Task. Wait returns false if 30 seconds pass, and the test then fails
        // with "timed out" instead of hanging.
        var insert = program.ServiceFactory.GetCreateTaludService(MessageHandler.Instance, program.Settings.NlcsSettings, program.Settings.TaludSettings).Insert();
        Assert.True(insert.Wait(TimeSpan.FromSeconds(30)), "timed out");
    }

    // Model space's block references, each as its own layer and the layers of its block's entities.
    private static List<(string Layer, List<string> Lines)> Blocks(TestProgram program)
    {
        var db = program.Drawing.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
        // OfType<BlockReference> skips the two picked polylines, so only the block the job creates
        // is counted.
        return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
            .Select(r => (r.Layer, ((BlockTableRecord)tr.GetObject(r.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                .Select(id => ((Entity)tr.GetObject(id, OpenMode.ForRead)).Layer).ToList())).ToList();
    }

    [Fact]
    public void Insert_DrawsAlternatingSlopeLinesBetweenTopAndBottom_JoinedIntoOneBlock()
    {
        using var program = new TestProgram(_server);
        // The top curve runs along y=10 and the bottom along y=0, both 20 m long, so the slope
        // lies between two parallel lines.
        PickCurves(program, new ICoordinate[] { new Coordinate(0, 10), new Coordinate(20, 10) }, new ICoordinate[] { new Coordinate(0, 0), new Coordinate(20, 0) });

        Insert(program);

        var (layer, block) = Assert.Single(Blocks(program));
        Assert.Equal("N-BH-GW-TALUDARCERING-G", layer);
        Assert.Equal(10, block.Count);
        // Five lines on the short layer and five on the long layer make up the ten lines, with all
        // of them inside the single block.
        Assert.Equal(5, block.Count(l => l == "N-BH-GW-TALUDARCERING_KORT-G"));
        Assert.Equal(5, block.Count(l => l == "N-BH-GW-TALUDARCERING_LANG-G"));
        // No message at all means that valid curves raise neither an error nor a warning.
        Assert.Empty(program.Dialogs.Messages);
    }

    [Fact]
    public void Insert_WithTheBottomLineDrawnTheOtherWay_PairsEachTopPointWithTheBottomPointBelowIt()
    {
        using var program = new TestProgram(_server);
        // Reversing the bottom curve checks that pairing follows position, not drawing direction.
        program.Settings.TaludSettings.DrawPerpendicular = false;
        PickCurves(program, new ICoordinate[] { new Coordinate(0, 10), new Coordinate(20, 10) }, new ICoordinate[] { new Coordinate(20, 0), new Coordinate(0, 0) });

        Insert(program);

        var db = program.Drawing.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var model = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
        var reference = Assert.Single(model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>());
        var block = (BlockTableRecord)tr.GetObject(reference.BlockTableRecord, OpenMode.ForRead);
        // The cast to Line would throw on any other entity, so this also checks that the block
        // holds nothing but lines.
        var lines = block.Cast<ObjectId>().Select(id => (Line)tr.GetObject(id, OpenMode.ForRead)).ToList();
        Assert.Equal(10, lines.Count);
        // Equal X values at start and end, to 6 decimal places, mean that every line is vertical,
        // so each top point is paired with the bottom point straight below it.
        Assert.All(lines, l => Assert.Equal(l.StartPoint.X, l.EndPoint.X, 6));
    }

    [Fact]
    public void Insert_WithATopLineShorterThanTheDistance_DrawsNothingAndSaysSo()
    {
        using var program = new TestProgram(_server);
        // The top curve is only 1.5 m long, against 20 m for the bottom.
        PickCurves(program, new ICoordinate[] { new Coordinate(0, 10), new Coordinate(1.5, 10) }, new ICoordinate[] { new Coordinate(0, 0), new Coordinate(20, 0) });

        Insert(program);

        Assert.Empty(Blocks(program));
        // TestTexts returns the key itself as the text, so the title holds "Talud_InvalidLines",
        // the group and topic joined by "_".
        Assert.Contains(program.Dialogs.Messages, m => m.Title.Contains("Talud_InvalidLines"));
    }
}
