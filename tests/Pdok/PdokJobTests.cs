/*
 * Drives the PDOK ordering flow from start to finish against the shared local server. Most tests
 * build a TestProgram, open the PDOK and notifications view models through PdokTab, insert a
 * boundary and place an order through the PDOK or NAP service. They then poll with PdokTab.Until
 * and Settle until the cloud job list shows the expected state. Results are checked in the drawing
 * database (model space, blocks, raster images), in files in the program folder and in the
 * settings JSON. Services work in RD New metres while the drawing holds millimetres, so drawing
 * positions are compared against metre values times 1e3.
 */
using Autodesk.AutoCAD.DatabaseServices;
using GMap.NET;
using MELDERIA.IxleRex.Core.Extensions;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Pdok;

/// <summary> The PDOK jobs, from the map boundary to following the cloud jobs. PdokViewModel.SendRequest and
/// SelectionHandler.SelectPoint read their texts from the WPF Resource dictionary, which can't load under Mono: the
/// ordering tests take the area and the checks from the view model and place the order through the service it calls;
/// the NAP point test starts at the editor's pick. </summary>
[Collection("IXLEREX_SERVER")]
public class PdokJobTests
{
    /// <summary>
    /// The collection fixture of IXLEREX_SERVER, passed in by xUnit through the constructor and
    /// shared by the tests of that collection.
    /// </summary>
    private readonly LocalServer _server;

    public PdokJobTests(LocalServer server) => _server = server;

    // RD New coordinates (metres) of a 200 m x 150 m field near Amersfoort.
    internal static ICoordinate[] Field(double w = 200, double h = 150) =>
        new ICoordinate[] { new Coordinate(155000, 463000), new Coordinate(155000 + w, 463000), new Coordinate(155000 + w, 463000 + h), new Coordinate(155000, 463000 + h) };

    // The first click's RD New position: at the projection's reference point, and in Zeeland, far from it.
    [Theory]
    [InlineData(52.15517, 5.38721, 155000, 463000)]
    [InlineData(51.44, 3.57, 28662.4, 385007.8)]
    public async Task MapClicks_AreInsertedAsClosedBoundaryOnTheProjectBoundaryLayer(double latitude, double longitude, double x, double y)
    {
        // A fresh TestProgram for each case, disposed when the method returns.
        using var program = new TestProgram(_server);
        var map = program.ViewModelFactory.CreateMapViewModel();
        // Four clicks offset from the given position form a rectangle about 0.003° east by 0.002°
        // north; the first click is the given position itself, and the test expects vertex 0 of
        // the boundary to be that click.
        foreach (var (lat, lng) in new[] { (0, 0), (0, 0.003), (0.002, 0.003), (0.002, 0) })
        {
            map.AddPoint(new PointLatLng(latitude + lat, longitude + lng));
        }

        // The insert command is not awaited here, so the next line polls until a polyline shows up
        // in model space.
        map.CommandInsert.Execute(null);

        Assert.True(await PdokTab.Until(() => PdokTab.ModelSpace<Polyline>(program.Drawing.Database).Any()));
        // Exactly one polyline is expected: the four clicks become one boundary, not separate
        // segments.
        var boundary = Assert.Single(PdokTab.ModelSpace<Polyline>(program.Drawing.Database));
        Assert.Equal("X-XX-AL-GRENS_PROJECT-G", boundary.Layer);
        Assert.True(boundary.Closed);
        // In a millimetre drawing, within a metre.
        var corner = boundary.GetPoint2dAt(0);
        // x and y are RD metres and the drawing stores millimetres, so ±1 m becomes ±1000 units;
        // for x = 155000 the range is 154999000 to 155001000.
        Assert.InRange(corner.X, (x - 1) * 1e3, (x + 1) * 1e3);
        Assert.InRange(corner.Y, (y - 1) * 1e3, (y + 1) * 1e3);
    }

    [Fact]
    public async Task ChosenThemes_AreKeptInTheSettingsFile()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        tab.Pdok.SelectedDataset = PdokDataset.Brk;
        // Keeps the key of the first BRK theme; the dialog handler then ticks that theme only and
        // clears every other one.
        var keep = tab.Pdok.BrkThemes.First().Item.Key;
        // TestDialogs hands the themes view model to OnOpen in place of the window, so this
        // handler plays the user's choice.
        program.Dialogs.OnOpen = vm => ((ViewModels.Interfaces.IPdokThemesViewModel)vm).Themes.ForEach(t => t.IsSelected = t.Item.Key == keep);

        tab.Pdok.CommandSelectFeatureTypes.Execute(null);

        // The choice must reach both the settings file on disk, under
        // PdokSettings.BrkThemesPreviousSelection, and the IsSelected flags of the view model's
        // BrkThemes.
        var saved = JObject.Parse(File.ReadAllText(Path.Combine(program.Folder, "User settings - IXLEREX.json")));
        Assert.Equal(new[] { keep }, saved["PdokSettings"]["BrkThemesPreviousSelection"].Select(t => (string)t));
        Assert.Equal(new[] { keep }, tab.Pdok.BrkThemes.Where(t => t.IsSelected).Select(t => t.Item.Key));
    }

    [Fact]
    public async Task BgtOrder_ForTheMapSelection_StartsACloudJobForTheInsertedBoundary()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        tab.Pdok.SelectedDataset = PdokDataset.Bgt;
        // Inserts the 200 m x 150 m field as the map selection and returns the boundary polyline;
        // its handle ties the job back to it.
        var area = await tab.InsertMapSelection(Field());
        // If a rule blocks the order, CannotStartMessage becomes the failure text.
        Assert.True(tab.Pdok.CanStart, tab.Pdok.CannotStartMessage);

        // Calls the service with the arguments the view model would gather: coordinates converted
        // from the document units to metres, the selected BGT theme keys, the tessellation flag,
        // the boundary handle in both forms and the BGT overrides from the settings.
        var started = await tab.PdokService.SendBgtRequest(area.GetCoordinatesInMeters(program.Document.Units),
            tab.Pdok.BgtThemes.Where(t => t.IsSelected).Select(t => t.Item.Key), tab.Pdok.UseTesselation, area.HandleDisplay, area.Handle,
            program.Settings.PdokSettings.BgtOverrides);

        Assert.True(started);
        // The job arrives later through the notifications tab, so the list is polled.
        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()));
        var job = Assert.Single(tab.Notifications.CloudJobs);
        Assert.Equal("bgt", job.JobKey);
        // The job must carry the handle of the inserted boundary.
        Assert.Equal(area.Handle, job.BoundaryHandleValue);
        Assert.True(await tab.Settle());
    }

    [Fact]
    public async Task AerialPhotoOrder_ForTheSelectedArea_StartsATileJob()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        tab.Pdok.SelectedDataset = PdokDataset.Aerial;
        var area = await tab.InsertMapSelection(Field());
        // The area in metres, used both for the tile request and for the order.
        var coordinates = area.GetCoordinatesInMeters(program.Document.Units);

        // Tiles are computed for the view model's zoom factor and photo year; the order is then
        // sent with the same tiles, zoom and year.
        var tiles = (await tab.PdokService.PostAerialPhotoTilesRequest(coordinates, tab.Pdok.ZoomFactorValue, tab.Pdok.AerialPhotoYear)).ToList();
        var started = await tab.PdokService.SendAerialPhotoRequest(tiles, tab.Pdok.ZoomFactorValue, tab.Pdok.AerialPhotoYear, area.HandleDisplay, area.Handle);

        // The tiles cover the area and no more than one tile beyond it.
        var size = tiles[0].TopRightX - tiles[0].BottomLeftX;
        // For the field from x = 155000 to 155200, the outer tile edges must lie at or before
        // 155000 and at or after 155200.
        Assert.True(tiles.Min(t => t.BottomLeftX) <= 155000 && tiles.Max(t => t.TopRightX) >= 155200);
        // The span must be under 200 + 2 × size, so there is no more than one extra tile on either
        // side.
        Assert.True(tiles.Max(t => t.TopRightX) - tiles.Min(t => t.BottomLeftX) < 200 + 2 * size);
        Assert.True(started);
        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()));
        Assert.Equal("AerialPhoto", Assert.Single(tab.Notifications.CloudJobs).JobKey);
        Assert.True(await tab.Settle());
    }

    [Fact]
    public async Task NapHeights_AtPickedPoints_AreDrawnAsLabelsAtThosePoints()
    {
        using var program = new TestProgram(_server);
        var general = program.Settings.GeneralSettings;
        var napService = program.ServiceFactory.GetCreateNapService();
        var drawHandler = program.ServiceFactory.GetCreateDrawHandler(general);
        var editor = program.Document.Editor;
        // Queues two point answers in drawing millimetres, (155010 m, 463020 m) and (155100 m,
        // 463100 m); the loop below stops at the first pick whose status isn't OK, and two labels
        // are expected.
        program.Answer(new Autodesk.AutoCAD.Geometry.Point3d(155010e3, 463020e3, 0), new Autodesk.AutoCAD.Geometry.Point3d(155100e3, 463100e3, 0));

        // NapHeightsViewModel.ChoosePoints, from the pick on.
        for (var pick = editor.PickPoint("point"); pick.PromptStatus == AutoCADInterface.Enumerations.PromptStatus.OK; pick = editor.PickPoint("point"))
        {
            // Picks come in the current UCS: they are turned to WCS and then scaled from the
            // document units to metres, so 155010e3 becomes 155010 before the NAP lookup.
            var point = editor.TranslatePointToWcs(pick.Result).ConvertToMeters(program.Document.Units);
            // Returns a label entity for the height at that point, sized by the general text
            // height.
            var label = await napService.GetPoint(point.X, point.Y, general.TextHeight, true);
            // Each label gets its own transaction, committed before the next pick.
            using var transaction = program.Document.StartTransaction(true);
            drawHandler.DrawEntity(transaction, label);
            transaction.Commit();
        }

        var labels = PdokTab.ModelSpace<MText>(program.Drawing.Database);
        Assert.Equal(2, labels.Count);
        // Each label reads as a signed height with two decimals, such as +1.23 or -0.45.
        Assert.All(labels, l => Assert.Matches(@"^[+-]\d+\.\d\d$", l.Contents));
        // At least one label lies within 1 unit of the first pick, so the label is placed at the
        // picked point in drawing units.
        Assert.Contains(labels, l => Math.Abs(l.Location.X - 155010e3) < 1 && Math.Abs(l.Location.Y - 463020e3) < 1);
        Assert.All(labels, l => Assert.StartsWith("X-XX-AL-HOOGTEMAAT", l.Layer));
    }

    [Fact]
    public async Task NapGrid_ForAPromptedArea_IsInsertedAsExternalReference()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        var nap = tab.Pdok.NapHeightsViewModel;
        // The boundary is drawn on the project boundary layer, looked up by name.
        var layer = await program.ServiceFactory.GetCreateNlcsService().FindLayerByName("X-XX-AL-GRENS_PROJECT-G");
        var boundary = program.ServiceFactory.GetCreateDrawHandler(program.Settings.GeneralSettings).CreatePolyline(Field(), layer.Layer);
        // Queues the boundary's object id, found from its handle, as the answer to the entity
        // prompt that the area selection shows.
        program.Answer(program.Drawing.Database.GetObjectId(false, new Handle(boundary.Handle), 0));
        // A prompted area with DeltaX and DeltaY of 50 asks for a 50 m grid inside the boundary.
        nap.SelectArea = true;
        nap.DeltaX = nap.DeltaY = 50;

        nap.CommandStart.Execute(null);

        // Both must hold: first a job appears, then every job has ended.
        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()) && await tab.Settle());
        var job = Assert.Single(tab.Notifications.CloudJobs);
        Assert.Equal("nap", job.JobKey);
        Assert.True(job.HasDownloaded, job.ErrorMessage);
        // The result is expected as a block named nap_ followed by the job id.
        var labels = tab.BlockEntities<MText>("nap_" + job.JobId);
        // A 50 m grid over 200 m x 150 m: at most 5 x 4 points, some on the boundary count as outside.
        Assert.InRange(labels.Count, 6, 20);
        // Every label lies inside the field in millimetres: 155000e3 to 155200e3 by 463000e3 to
        // 463150e3, with edges included.
        Assert.All(labels, l => Assert.True(l.Location.X >= 155000e3 && l.Location.X <= 155200e3 && l.Location.Y >= 463000e3 && l.Location.Y <= 463150e3));
    }

    [Fact]
    public async Task CompletedVectorJob_IsAttachedAsExternalReferenceClippedToItsBoundary()
    {
        using var program = new TestProgram(_server);
        // With binding off, the result stays an attached external reference, and its own drawing
        // file is checked below.
        program.Settings.GeneralSettings.BindExternalReferences = false;
        var tab = await PdokTab.Open(program);
        var area = await tab.InsertMapSelection(Field());

        await tab.PdokService.SendBgtRequest(area.GetCoordinatesInMeters(program.Document.Units), new[] { "pand", "wegdeel" }, false,
            area.HandleDisplay, area.Handle, program.Settings.PdokSettings.BgtOverrides);

        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()) && await tab.Settle());
        var job = Assert.Single(tab.Notifications.CloudJobs);
        Assert.True(job.HasDownloaded, job.ErrorMessage);
        // The job's output is expected as bgt_<job id>.dwg in the program folder.
        var file = Path.Combine(program.Folder, $"bgt_{job.JobId}.dwg");
        Assert.True(File.Exists(file));
        // The file is read into a separate database with no document, opened for shared reading,
        // only to list the layers of its polylines.
        using var xref = new Database(false, true);
        xref.ReadDwgFile(file, FileOpenMode.OpenForReadAndAllShare, false, null);
        var layers = PdokTab.ModelSpace<Polyline>(xref).Select(p => p.Layer).Distinct().ToList();
        // Ordering the pand theme must produce at least one polyline layer whose name contains
        // PAND.
        Assert.Contains(layers, l => l.Contains("PAND"));
        var reference = Assert.Single(PdokTab.ModelSpace<BlockReference>(program.Drawing.Database));
        // A valid extension dictionary on the single block reference is taken as the sign that it
        // was clipped.
        Assert.True(reference.ExtensionDictionary.IsValid, "the reference is not clipped");
    }

    [Fact]
    public async Task CompletedInfraredJob_IsInsertedAsImagesClippedToTheBoundary()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        var area = await tab.InsertMapSelection(Field());
        // Zoom 14 and the 2023 ortho are fixed here instead of being read from the view model.
        var tiles = await tab.PdokService.PostAerialPhotoTilesRequest(area.GetCoordinatesInMeters(program.Document.Units), 14, AerialPhotoVersion.Ortho2023);

        await tab.PdokService.SendInfraredPhotoRequest(tiles, 14, AerialPhotoVersion.Ortho2023, area.HandleDisplay, area.Handle);

        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()) && await tab.Settle());
        var job = Assert.Single(tab.Notifications.CloudJobs);
        Assert.True(job.HasDownloaded, job.ErrorMessage);
        var images = PdokTab.ModelSpace<RasterImage>(program.Drawing.Database);
        Assert.NotEmpty(images);
        Assert.All(images, i => Assert.True(i.IsClipped));
        // Each inserted image must have exactly one bitmap file in the program folder.
        Assert.Equal(images.Count, Directory.GetFiles(program.Folder, "infraredphoto_*.bmp").Length);
        // The drawing is in millimetres; the server places the images in metres.
        Assert.True(images.Min(i => i.Orientation.Origin.X) <= 155000e3 && images.Max(i => (i.Orientation.Origin + i.Orientation.Xaxis).X) >= 155200e3);
        Assert.True(images.Min(i => i.Orientation.Origin.Y) <= 463000e3 && images.Max(i => (i.Orientation.Origin + i.Orientation.Yaxis).Y) >= 463150e3);
    }

    [Fact]
    public async Task RunningJob_CanBeCancelledAndRemoved()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        // A 2 m grid over the field: 7500 points, reported in 75 steps.
        await program.ServiceFactory.GetCreateNapService().PostRequest(Field(), null, 2, 2, TextHeight.T18, true);
        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()));
        var job = tab.Notifications.CloudJobs.Single();

        // The fine grid posted above keeps the job running long enough for it to be cancelled
        // partway.
        tab.Notifications.CommandCancel.Execute(job);

        Assert.True(await PdokTab.Until(() => job.IsCancelled));
        Assert.False(job.IsRunning);
        // Removal is only attempted once the job reports cancelled and not running.
        tab.Notifications.CommandRemove.Execute(job);
        Assert.True(await PdokTab.Until(() => !tab.Notifications.CloudJobs.Any()));
        // The one-second wait gives a late completion time to show before the checks that the job
        // never completed and nothing was inserted.
        await Task.Delay(1000);
        Assert.False(job.IsCompleted);
        Assert.Empty(PdokTab.ModelSpace<BlockReference>(program.Drawing.Database));
    }

    [Fact]
    public async Task Rule_AnAreaOverTenSquareKilometres_BlocksVectorOrdersButNotAerialPhotos()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        tab.Pdok.SelectedDataset = PdokDataset.Gwsw;

        // 4000 m × 2600 m is 10,400,000 m², shown as 10.4 km², which is over the limit that blocks
        // the GWSW vector order.
        await tab.InsertMapSelection(Field(4000, 2600));

        Assert.False(tab.Pdok.CanStart);
        Assert.Equal("Pdok_CannotStart_TooLarge", tab.Pdok.CannotStartMessage);
        Assert.Equal("10.4 km²", tab.Pdok.SelectedAreaSize);
        // Switching to aerial photos lifts the block for the same area.
        tab.Pdok.SelectedDataset = PdokDataset.Aerial;
        Assert.True(tab.Pdok.CanStart);
    }

    [Fact]
    public async Task Rule_AnUnsavedDrawing_BlocksOrders()
    {
        // The drawing is left unsaved, which must block the BRK order.
        using var program = new TestProgram(_server, saveDrawing: false);
        var tab = await PdokTab.Open(program);
        tab.Pdok.SelectedDataset = PdokDataset.Brk;

        await tab.InsertMapSelection(Field());

        Assert.False(tab.Pdok.CanStart);
        Assert.Equal("Pdok_CannotStart_NotSaved", tab.Pdok.CannotStartMessage);
    }

    [Fact]
    public async Task Rule_AFailedJob_IsMarkedFailedWithTheServerMessageAndInsertsNothing()
    {
        using var program = new TestProgram(_server);
        var tab = await PdokTab.Open(program);
        var area = await tab.InsertMapSelection(Field());

        // No BGT theme chosen: the server rejects the job after starting it.
        await tab.PdokService.SendBgtRequest(area.GetCoordinatesInMeters(program.Document.Units), new string[0], false,
            area.HandleDisplay, area.Handle, program.Settings.PdokSettings.BgtOverrides);

        // A failed job must carry the server's message, offer no download and leave no block
        // reference in model space.
        Assert.True(await PdokTab.Until(() => tab.Notifications.CloudJobs.Any()) && await tab.Settle());
        var job = Assert.Single(tab.Notifications.CloudJobs);
        Assert.True(job.HasFailed);
        Assert.Contains("theme", job.ErrorMessage);
        Assert.False(job.CanDownload);
        Assert.Empty(PdokTab.ModelSpace<BlockReference>(program.Drawing.Database));
    }
}
