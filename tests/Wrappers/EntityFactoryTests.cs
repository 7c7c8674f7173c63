/*
 * Tests EntityWrapperFactory and also holds the helpers that the other wrapper test classes import
 * with using static. Coordinates are given in metres and checked in drawing units, at 1000 per
 * metre. Each write goes through Committed, which opens a transaction, runs the write, commits and
 * disposes. Reads then happen in a separate transaction, so the checks see committed data.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Constants;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Wrappers;

/// <summary>EntityWrapperFactory drawing into the program's drawing (millimetres) as the jobs do.</summary>
[Collection("IXLEREX_SERVER")]
public class EntityFactoryTests(LocalServer server)
{
    /// <summary>
    /// Returns five points, the last repeating the first. For example, Square(0, 0, 1) gives (0,0),
    /// (1,0), (1,1), (0,1), (0,0).
    /// </summary>
    internal static ICoordinate[] Square(double x, double y, double size) =>
        [new Coordinate(x, y), new Coordinate(x + size, y), new Coordinate(x + size, y + size), new Coordinate(x, y + size), new Coordinate(x, y)];

    /// <summary>
    /// If write throws, Commit is never reached and the transaction is disposed without committing.
    /// </summary>
    internal static T Committed<T>(TestProgram program, Func<ITransaction, T> write)
    {
        using var transaction = program.Document.StartTransaction();
        var result = write(transaction);
        transaction.Commit();
        return result;
    }

    /// <summary>
    /// Wraps the action as a function that returns a dummy 0, so both overloads share one path.
    /// </summary>
    internal static void Committed(TestProgram program, Action<ITransaction> write) => Committed(program, t => { write(t); return 0; });

    internal static IPolyline Draw(TestProgram program, ICoordinate[] coordinates, ElementMetaData metaData = null) =>
        Committed(program, t => program.EntityFactory.CreatePolyline(program.Document, t, coordinates, metaData));

    [Fact]
    public void Polyline_IsStoredInDrawingUnits_ClosedWhenItsEndsMeet_AndCarriesItsMetaData()
    {
        using var program = new TestProgram(server);
        var metaData = new ElementMetaData([new ElementMetaDataEntry("Bron", "BGT", false, EntityColor.FromRGB(255, 0, 0)), new ElementMetaDataEntry("Pand", "Type", true)]);

        // The square's last point equals its first, which is what makes the stored polyline
        // closed.
        var closed = Draw(program, Square(10, 20, 5), metaData);
        // The two points don't meet and both have Z = 2, so this polyline stays open.
        var open = Draw(program, [new Coordinate(0, 0, 2), new Coordinate(1, 0, 2)]);

        using var transaction = program.Document.StartTransaction();
        var stored = transaction.GetNativeObjectByHandle<Polyline>(closed.Handle);
        Assert.True(stored.Closed);
        // A 5 m square has sides of 5000 drawing units, so its area is 25e6.
        Assert.Equal(25e6, stored.Area, 3);
        Assert.Equal(new Point2d(10000, 20000), stored.GetPoint2dAt(0));
        Assert.False(transaction.GetNativeObjectByHandle<Polyline>(open.Handle).Closed);
        // Z = 2 m is stored as an elevation of 2000.
        Assert.Equal(2000, transaction.GetNativeObjectByHandle<Polyline>(open.Handle).Elevation);
        // Skip(1) drops the first XData value, the registered application name, and leaves only
        // the entry strings.
        var entries = stored.GetXDataForApplication(MetaDataTags.MetaDataAppName).AsArray().Skip(1)
            .Select(v => MetaDataHelper.ParseMetaDataEntryFromString((string)v.Value)).ToList();
        // The header entry is listed second in the input but comes back first, ahead of "Bron".
        Assert.Equal([true, false], entries.Select(e => e.UseAsHeader));
        Assert.Equal("Bron", entries[1].Name);
        Assert.Equal("BGT", entries[1].Value);
        Assert.Equal(255, entries[1].DisplayColor.R);
    }

    [Fact]
    public void Hatch_FillsTheOuterProfile_LessTheInnerProfile()
    {
        using var program = new TestProgram(server);
        var outer = Draw(program, Square(0, 0, 10));
        var inner = Draw(program, Square(2, 2, 4));

        var handle = Committed(program, t => program.EntityFactory.CreateHatch(t, program.Document.Database, program.Document.Editor,
            [outer.Handle], "0", EntityColor.ByIndex(3), 30, "SOLID", true, null, [inner.Handle])).Handle;

        using (var transaction = program.Document.StartTransaction())
        {
            var hatch = transaction.GetObjectByHandle<IHatch>(handle);
            var item = hatch.CreateModelItem(transaction);
            // A 10 m square less a 4 m inner square: 100 − 16 = 84 m², which is 84e6 in drawing
            // units.
            Assert.Equal(84e6, item.Area.Value, 3);
            Assert.Equal("SOLID", hatch.Name);
            Assert.Equal(3, item.ColorIndex);
            Assert.Equal(178, transaction.GetNativeObjectByHandle<Hatch>(handle).Transparency.Alpha);
        }
    }

    [Fact]
    public void Label_IsMultilineTextAtThePointInDrawingUnits()
    {
        using var program = new TestProgram(server);
        var handle = Committed(program, t => program.EntityFactory.CreateLabel(program.Document, t, new Coordinate(3, 4), "Straat 1", 0.5, 2.5, false)).Handle;

        using (var transaction = program.Document.StartTransaction())
        {
            var text = transaction.GetObjectByHandle<IText>(handle);
            var item = text.CreateObjectItem("Model", false);
            Assert.Contains("Straat 1", item.DisplayName);
            var mText = transaction.GetNativeObjectByHandle<MText>(handle);
            // The point (3, 4) is scaled to (3000, 4000), while the rotation of 0.5 is stored
            // unscaled.
            Assert.Equal(3000, mText.Location.X, 6);
            Assert.Equal(4000, mText.Location.Y, 6);
            Assert.Equal(0.5, mText.Rotation);
        }
    }

    [Fact]
    public void JoinIntoBlock_MovesTheEntitiesIntoOneBlock_AndCreateBlockInsertsItAgain()
    {
        using var program = new TestProgram(server);
        var first = Draw(program, Square(0, 0, 1));
        var second = Draw(program, Square(5, 0, 1));
        var metaData = new ElementMetaData([new ElementMetaDataEntry("Pand", "0363", false)]);

        // Both squares are moved into one new block definition with base point (0, 0), and the
        // metadata goes onto the block reference that is returned.
        var block = Committed(program, t => program.EntityFactory.JoinIntoBlock(t, program.Document.Database, [first.Handle, second.Handle], null, new Coordinate(0, 0), metaData));
        var definitionHandle = block.BlockTableRecordHandle;
        // A second reference to the same definition is inserted.
        Committed(program, t => program.EntityFactory.CreateBlock(program.Document, t, definitionHandle));

        using (var transaction = program.Document.StartTransaction())
        {
            var model = program.DocumentManager.LoadModelSpace(transaction).ToList();
            Assert.Equal(2, model.OfType<IBlockReference>().Count(b => b.BlockTableRecordHandle == definitionHandle));
            // The original polylines no longer sit in model space; they now live only inside the
            // definition.
            Assert.DoesNotContain(model, e => e.Handle == first.Handle || e.Handle == second.Handle);
            var definition = transaction.GetNativeObjectByHandle<BlockTableRecord>(definitionHandle);
            // The definition holds the moved entities under their original handles, in the order
            // they were passed.
            Assert.Equal(new[] { first.Handle, second.Handle }, definition.Cast<ObjectId>().Select(id => id.Handle.Value));
            Assert.NotNull(transaction.GetNativeObjectByHandle<BlockReference>(block.Handle).GetXDataForApplication(MetaDataTags.MetaDataAppName));
        }
    }
}
