/*
 * Exercises editor prompts and selection through the wrapper, along with the collect calls that
 * gather layouts, objects, layers and styles from a drawing. Entities are drawn through the shared
 * EntityFactoryTests helpers. Each test then reads in a fresh transaction and compares the
 * collected items with what was drawn.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Tests.Support;
using Xunit;
using static MELDERIA.IxleRex.Tests.Wrappers.EntityFactoryTests;

namespace MELDERIA.IxleRex.Tests.Wrappers;

/// <summary>EditorWrapper prompts over the stand-in's answer queue, and what the checker job collects from a drawing.</summary>
[Collection("IXLEREX_SERVER")]
public class EditorAndCollectTests(LocalServer server)
{
    [Fact]
    public void SelectAndZoomToEntity_MakesItTheImpliedSelection()
    {
        using var program = new TestProgram(server);
        var polyline = Draw(program, Square(100, 200, 10));

        // After this call the polyline must be the editor's implied selection.
        program.DocumentManager.SelectAndZoomToEntity(polyline.Handle, false);

        using var transaction = program.Document.StartTransaction();
        Assert.Equal(polyline.Handle, Assert.Single(program.Document.Editor.SelectImplied(transaction)).Handle);
        var view = program.Drawing.Editor.GetCurrentView();
        // Square(100, 200, 10) spans 100000–110000 by 200000–210000 in drawing units, so the view
        // centre is (105000, 205000).
        Assert.Equal(new Point2d(105000, 205000), view.CenterPoint);
    }

    [Fact]
    public void Collect_GivesTheDrawingsOwnLayersObjectsAndStyles_WithDefaultsOnlyWhenAsked()
    {
        using var program = new TestProgram(server);
        // The layer is made current first, so both the polyline and the label land on it.
        Committed(program, t => program.Document.Database.SetCurrentLayer(t, "X-VG-PAND", EntityColor.ByIndex(4), "Continuous", 0.18));
        var polyline = Draw(program, Square(0, 0, 1));
        Committed(program, t => program.EntityFactory.CreateLabel(program.Document, t, new Coordinate(1, 1), "Pand 7", 0, 2.5, false));

        var document = program.Document;
        using var read = document.StartTransaction();
        var layouts = document.CollectLayouts(read).ToList();
        var blocks = document.CollectBlockReferences(read, layouts, true);
        var objects = document.CollectObjectItems(read, layouts, blocks, null, true).ToList();
        var layers = document.CollectLayerItems(read, blocks, false, true).ToList();

        Assert.Equal(["Model"], layouts.Select(l => l.Name));
        // Exactly one geometry item and one text item are expected, in drawing order: first the
        // polyline, then the label.
        Assert.Equal([NLCSEntityType.Geometry, NLCSEntityType.Text], objects.Select(o => o.EntityType));
        Assert.Equal(polyline.Handle, objects[0].EntityHandle);
        Assert.All(objects, o => Assert.Equal(("X-VG-PAND", "Model"), (o.Layer, o.Source)));
        var layer = Assert.Single(layers);
        // The line type is reported in upper case even though it was set as "Continuous".
        Assert.Equal(("X-VG-PAND", "CONTINUOUS", 0.18), (layer.Name, layer.LineType, layer.LineWeight));
        // Asking for defaults adds layer "0", which is absent from the single-layer result above.
        Assert.Contains(document.CollectLayerItems(read, blocks, true, true), l => l.Name == "0");
        // The drawing has no styles of its own. Asking for defaults gives the text, dimension and
        // MLeader styles in that order.
        Assert.Empty(document.CollectStyleItems(read, false));
        Assert.Equal([NlcsStyleType.Text, NlcsStyleType.Dimension, NlcsStyleType.MLeader],
            document.CollectStyleItems(read, true).Select(s => s.Type));
    }
}
