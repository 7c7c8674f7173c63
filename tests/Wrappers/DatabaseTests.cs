/*
 * Checks the database and transaction wrappers against the native AutoCAD objects they write. Each
 * test builds its own TestProgram and writes through the Committed and Draw helpers of
 * EntityFactoryTests. It then reads back in a new transaction, comparing the wrapper's results
 * with what is stored natively.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Tests.Support;
using Xunit;
using static MELDERIA.IxleRex.Tests.Wrappers.EntityFactoryTests;

namespace MELDERIA.IxleRex.Tests.Wrappers;

/// <summary>DatabaseWrapper and TransactionWrapper: layers, look-ups by handle, XData.</summary>
[Collection("IXLEREX_SERVER")]
public class DatabaseTests(LocalServer server)
{
    [Fact]
    public void SetCurrentLayer_CreatesTheLayerOnce_UpdatesItAfterwards_AndNewEntitiesTakeIt()
    {
        using var program = new TestProgram(server);
        var database = program.Document.Database;

        // The same layer name is set twice with different colours, so the second call must update
        // the layer rather than add a second one.
        foreach (var color in new[] { EntityColor.ByIndex(1), EntityColor.ByIndex(5) })
            Committed(program, t => database.SetCurrentLayer(t, "X-XX-AL,GRENS", color, "Continuous", 0.35));

        // The polyline is drawn after the layer becomes current, so it must land on that layer.
        var polyline = Draw(program, Square(0, 0, 1));
        using var read = program.Document.StartTransaction();
        var current = read.GetNativeObjectByHandle<LayerTableRecord>(program.Drawing.Database.Clayer.Handle.Value);
        // The comma in the requested name is stored as an underscore.
        Assert.Equal("X-XX-AL_GRENS", current.Name);
        Assert.Equal(5, current.Color.ColorIndex);
        Assert.Equal(LineWeight.LineWeight035, current.LineWeight);
        Assert.Equal("X-XX-AL_GRENS", polyline.Layer);
        // Two records are expected, the default layer "0" plus one created layer, which shows that
        // the second call added none.
        Assert.Equal(2, read.GetNativeObjectByHandle<LayerTable>(database.LayerTableHandle).Cast<ObjectId>().Count());
    }

    [Fact]
    public void LookUpsByHandle_GiveTheWrapperOrNativeObjectOfTheAskedType_ElseNull()
    {
        using var program = new TestProgram(server);
        var polyline = Draw(program, Square(1, 2, 3));
        using var transaction = program.Document.StartTransaction();

        var wrapper = transaction.GetObjectByHandle<IPolyline>(polyline.Handle);
        // Square(1, 2, 3) has 3 m sides, stored as 3000 mm, so its area is 9e6 mm². The corner (4,
        // 5) comes back as (4000, 5000).
        Assert.Equal(9e6, wrapper.SpannedArea, 3);
        Assert.Contains(wrapper.Coordinates, c => c.X == 4000 && c.Y == 5000);
        Assert.IsType<Polyline>(transaction.GetObjectByHandle<IEntity>(polyline.Handle).Unwrap<Entity>(transaction));
        // Asking for the wrong type returns null instead of throwing, for both the wrapper look-up
        // and the native look-up.
        Assert.Null(transaction.GetObjectByHandle<IHatch>(polyline.Handle));
        Assert.Null(transaction.GetNativeObjectByHandle<Hatch>(polyline.Handle));
        Assert.Null(transaction.GetNativeObjectByHandle<Polyline>(987654));
    }

    [Fact]
    public void CustomXData_IsFoundByApplication_AndReadBackAsKeysAndValues()
    {
        using var program = new TestProgram(server);
        var marked = Draw(program, Square(0, 0, 1));
        // The second square gets no XData, so the search must leave it out.
        Draw(program, Square(3, 0, 1));

        Committed(program, t => marked.SetCustomXData(t, program.Document.Database, "IXLEREX KLIC", new("Type", "Melding"), new("KlicNumber", "23O0012345")));

        using var read = program.Document.StartTransaction();
        var found = program.Document.Editor.SelectAllLinesByXData(read, "IXLEREX KLIC").Result.ToList();
        // Only the marked polyline is found.
        Assert.Equal([marked.Handle], found.Select(p => p.Handle));
        var xData = found[0].GetCustomXData(read, "IXLEREX KLIC");
        Assert.Equal("Melding", xData["Type"]);
        Assert.Equal("23O0012345", xData["KlicNumber"]);
        // An application with no XData on the entity gives an empty result rather than null.
        Assert.Empty(found[0].GetCustomXData(read, "OTHER"));
    }
}
