/*
 * Follows a 3D-buildings request until its cloud job ends, then checks what was drawn, and
 * separately checks the area limit of the view model. The request test builds the notifications
 * view model before sending through the building service, and AwaitJob polls that view model's job
 * list until a job has downloaded or failed. Read then opens the children of a block table record,
 * first model space for the building blocks and then one block's definition for its surfaces. The
 * limit test feeds the view model squares that Square draws through the AutoCAD API and reopens
 * through the program's wrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Buildings3D;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Notifications;
using MELDERIA.IxleRex.ViewModels.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Buildings3D;

// Buildings3DViewModel can't run under Mono: after the request it reads its texts from WPF's ResourceDictionary
// (Desktop.Common Resource). These tests start at its service and follow the job through the notifications view model.
[Collection("IXLEREX_SERVER")]
public class Buildings3DJobTests
{
    /// <summary>
    /// xUnit passes this to the constructor through the IXLEREX_SERVER collection; each test builds
    /// its own TestProgram on it.
    /// </summary>
    private readonly LocalServer _server;

    public Buildings3DJobTests(LocalServer server)
    {
        _server = server;
    }

    /// <summary>
    /// Every service comes from the program's factory, with the settings sections of
    /// program.Settings.
    /// </summary>
    private static NotificationViewModel CreateNotifications(TestProgram program) =>
        new(program.ViewModelFactory, program.ServiceFactory.GetCreateSignalRService(), program.ServiceFactory.GetCreateDrawHandler(program.Settings.GeneralSettings),
            program.ServiceFactory.GetCreateAerialPhotoService(MessageHandler.Instance, program.Settings.PdokSettings),
            program.ServiceFactory.GetCreateBuilding3DService(program.Settings.Buildings3DSettings), program.Dialogs);

    private static ICloudJob AwaitJob(NotificationViewModel notifications)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        ICloudJob job;
        // A failed job ends the wait as well, so the test can show its ErrorMessage rather than
        // time out; polling is every 100 ms.
        while ((job = notifications.CloudJobs.FirstOrDefault(j => j.HasDownloaded || j.HasFailed)) == null && DateTime.UtcNow < deadline)
        {
            Thread.Sleep(100);
        }

        return job ?? throw new TimeoutException("the job did not end within 30 s");
    }

    /// <summary>
    /// Entities of other types among the owner's children are skipped.
    /// </summary>
    private static List<T> Read<T>(TestProgram program, ObjectId ownerId) where T : Entity
    {
        var database = program.Drawing.Database;
        using var transaction = database.TransactionManager.StartTransaction();
        var owner = (BlockTableRecord)transaction.GetObject(ownerId, OpenMode.ForRead);
        return owner.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
    }

    [Fact]
    public async Task Request_WhenTheJobCompletes_DrawsEachBuildingAsABlockOfRoofAndWallSurfaces()
    {
        using var program = new TestProgram(_server);
        // The drawing units are set to metres before the service runs.
        program.Drawing.Database.Insunits = UnitsValue.Meters;
        var notifications = CreateNotifications(program);
        // A 60 x 40 rectangle given as four corners, without repeating the first.
        var area = new ICoordinate[] { new Coordinate(155000, 463000), new Coordinate(155060, 463000), new Coordinate(155060, 463040), new Coordinate(155000, 463040) };

        Assert.True(await program.ServiceFactory.GetCreateBuilding3DService(program.Settings.Buildings3DSettings).Send3DBuildingsRequest(area, "2AF", 687));
        var job = AwaitJob(notifications);

        // ErrorMessage is the failure text shown when the job did not download.
        Assert.True(job.HasDownloaded, job.ErrorMessage);
        Assert.Equal("bag3d", job.JobKey);
        // The building blocks are the references in model space.
        var buildings = Read<BlockReference>(program, SymbolUtilityServices.GetBlockModelSpaceId(program.Drawing.Database));
        Assert.NotEmpty(buildings);
        Assert.All(buildings, b => Assert.Equal("B-XX-BW-PAND-G", b.Layer));
        // Each block carries the building's metadata (its BAG id first).
        Assert.All(buildings, b => Assert.Contains(b.XData.AsArray(), v => v.Value is string text && text.Contains("NL.IMBAG.Pand.")));
        // The surfaces are read from the first building's block definition, not from model space.
        var surfaces = Read<Entity>(program, buildings[0].BlockTableRecord);
        // The block's base point, where its reference is placed, is the building's lowest corner, inside the area.
        var basePoint = buildings[0].Position;
        Assert.InRange(basePoint.X, 155000, 155060);
        Assert.InRange(basePoint.Y, 463000, 463040);
        // Distinct layers sorted by name must be exactly the roof layer and the wall layer.
        Assert.Equal(new[] { "B-XX-BW-PAND_DAK-G", "B-XX-BW-PAND_GEVEL-G" }, surfaces.Select(s => s.Layer).Distinct().OrderBy(l => l));
        Assert.Equal(6, surfaces.Count);
        // The roof and wall layers take the colours of the settings (red and cyan by default).
        var database = program.Drawing.Database;
        using var transaction = database.TransactionManager.StartTransaction();
        var layers = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
        // Reads the layer record's colour index through the transaction still open above.
        short Color(string layer) => ((LayerTableRecord)transaction.GetObject(layers[layer], OpenMode.ForRead)).Color.ColorIndex;
        Assert.Equal(new short[] { 1, 4 }, new[] { Color("B-XX-BW-PAND_DAK-G"), Color("B-XX-BW-PAND_GEVEL-G") });
    }

    [Fact]
    public void CanStart_OnlyForAnAreaOfAtMost10SquareKilometres()
    {
        using var program = new TestProgram(_server);
        program.Drawing.Database.Insunits = UnitsValue.Meters;
        // The message asserted below is the text key itself, as the program.Texts passed here
        // gives it.
        var viewModel = new Buildings3DViewModel(program.DocumentManager, program.SelectionHandler,
            program.ServiceFactory.GetCreateBuilding3DService(program.Settings.Buildings3DSettings), program.ViewModelFactory.CreateMapViewModel(),
            MessageHandler.Instance, program.Texts, null);

        // A 3000 m side gives 9 km², within the limit, so no message is set.
        viewModel.SelectedArea = Square(program, 3000);
        Assert.True(viewModel.CanStart);
        Assert.Empty(viewModel.CannotStartMessage);

        // A 3200 m side gives 10.24 km², over 10, so start is refused with the too-large key.
        viewModel.SelectedArea = Square(program, 3200);
        Assert.False(viewModel.CanStart);
        Assert.Equal("Pdok_CannotStart_TooLarge", viewModel.CannotStartMessage);
    }

    // A square polyline of the given side (m) in the drawing, read back through the program's wrappers.
    private static IPolyline Square(TestProgram program, double side)
    {
        var database = program.Drawing.Database;
        long handle;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            var space = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
            var polyline = new Polyline();
            foreach (var (x, y) in new[] { (0, 0), (side, 0), (side, side), (0, side) })
            {
                // Corners go counter-clockwise from (155000, 463000), with zero bulge and widths.
                polyline.AddVertexAt(polyline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(155000 + x, 463000 + y), 0, 0, 0);
            }

            // The outline is closed with the Closed flag, not with a repeated vertex.
            polyline.Closed = true;
            space.AppendEntity(polyline);
            transaction.AddNewlyCreatedDBObject(polyline, true);
            transaction.Commit();
            // The handle is read after the commit and used to reopen the polyline as the program's
            // IPolyline.
            handle = polyline.Handle.Value;
        }

        using var wrapper = program.Document.StartTransaction();
        return wrapper.GetObjectByHandle<IPolyline>(handle);
    }
}
