/*
 * Runs the KLIC delivery workflow through its view model against the LocalServer given to the
 * constructor. Each test builds its own TestProgram and writes a small IMKL delivery with two
 * source images into the program folder. It queues the delivery as the file the open dialog
 * returns, runs the open command and polls until loading ends. Later checks insert the delivery
 * and inspect model space, the bound external reference, the merged background image and the
 * loaded-message list. Other tests check that an oversized or malformed delivery ends with one
 * error message and nothing loaded.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Klic;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Klic;
using MELDERIA.IxleRex.ViewModels.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Klic;

[Collection("IXLEREX_SERVER")]
public class KlicJobTests
{
    /// <summary>
    /// The number reappears in the folder and file names, the boundary XData, and the xref and
    /// image names the tests check.
    /// </summary>
    private const string Number = "24O0012345";
    private readonly LocalServer _server;

    public KlicJobTests(LocalServer server)
    {
        _server = server;
    }

    // A small delivery in IMKL: the excavation polygon, one low-voltage cable and one annotation, plus two source images.
    private static string MakeDelivery(string folder, string body = null)
    {
        // Builds Levering_<number>/bronnen for the images, with the GI_ XML file placed in the
        // delivery folder next to it.
        var delivery = Path.Combine(folder, "Levering_" + Number);
        Directory.CreateDirectory(Path.Combine(delivery, "bronnen"));
        // Each 8 x 8 image has one coloured pixel: red at (1,1) in ls.png and blue at (2,2) in
        // ms.png. The merged image can then show that both sources were combined.
        foreach (var (name, pixel, color) in new[] { ("ls", 1, Color.Red), ("ms", 2, Color.Blue) })
        {
            using var image = new Bitmap(8, 8);
            image.SetPixel(pixel, pixel, color);
            image.Save(Path.Combine(delivery, "bronnen", name + ".png"), ImageFormat.Png);
        }

        var file = Path.Combine(delivery, "GI_gebiedsinformatielevering_" + Number + ".xml");
        // A given body replaces the whole generated XML. The default polygon spans 155000–155060
        // by 463000–463040, a 60 x 40 m area.
        File.WriteAllText(file, body ?? $@"<imkl:FeatureCollectionIMKL xmlns:imkl=""http://www.geostandaarden.nl/imkl/wibon"" xmlns:gml=""http://www.opengis.net/gml/3.2"" xmlns:xlink=""http://www.w3.org/1999/xlink"">
  <imkl:GebiedsinformatieLevering><imkl:klicMeldnummer>{Number}</imkl:klicMeldnummer>
    <imkl:aanvraagSoort xlink:href=""http://definities.geostandaarden.nl/imkl2015/id/waarde/AanvraagSoortValue/graafmelding""/>
    <imkl:graafpolygoon><gml:Polygon><gml:exterior><gml:LinearRing><gml:posList srsDimension=""2"">155000 463000 155060 463000 155060 463040 155000 463040 155000 463000</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></imkl:graafpolygoon>
  </imkl:GebiedsinformatieLevering>
  <imkl:Utiliteitsnet gml:id=""net1""><imkl:thema xlink:href=""http://definities.geostandaarden.nl/imkl2015/id/waarde/Thema/laagspanning""/><imkl:bronhoudercode>NET01</imkl:bronhoudercode></imkl:Utiliteitsnet>
  <imkl:UtilityLink><imkl:inNetwork xlink:href=""#net1""/><gml:LineString><gml:posList srsDimension=""2"">155005 463010 155055 463030</gml:posList></gml:LineString></imkl:UtilityLink>
  <imkl:Annotatie><imkl:label>LS 4x150</imkl:label><gml:Point><gml:pos>155020 463020</gml:pos></gml:Point></imkl:Annotatie>
</imkl:FeatureCollectionIMKL>");
        return file;
    }

    /// <summary>
    /// Builds the view model from the program's document manager and dialogs, the shared message
    /// handler, and a KLIC service created from the general, KLIC and PDOK settings.
    /// </summary>
    private static KlicViewModel CreateViewModel(TestProgram program) =>
        new(program.DocumentManager, program.ServiceFactory.GetCreateKlicService(program.Settings.GeneralSettings, program.Settings.KlicSettings,
            program.Settings.PdokSettings), program.Dialogs, program.Settings.KlicSettings, MessageHandler.Instance);

    private static void WaitUntil(Func<bool> done)
    {
        // Polls every 100 ms for up to 30 s. The final assert re-runs the condition, so a late
        // success still passes and a timeout fails with a message.
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!done() && DateTime.UtcNow < deadline)
        {
            Thread.Sleep(100);
        }

        Assert.True(done(), "timed out after 30 s");
    }

    private static KlicViewModel Load(TestProgram program, string file)
    {
        var viewModel = CreateViewModel(program);
        // The queued path is what the open command receives instead of a user's file choice.
        program.Dialogs.Files.Enqueue(file);
        viewModel.CommandOpenFile.Execute(null);
        // Loading runs asynchronously. IsLoading turning false marks its end, whether it succeeded
        // or failed.
        WaitUntil(() => !viewModel.IsLoading);
        return viewModel;
    }

    [Fact]
    public void OpenFile_UploadsAndProcessesTheDelivery_WithTheNlcsLayerMappings()
    {
        using var program = new TestProgram(_server);

        var viewModel = Load(program, MakeDelivery(program.Folder));

        Assert.True(viewModel.IsDataLoaded);
        Assert.True(viewModel.CanInsert);
        Assert.Equal(Number, viewModel.KlicNumber);
        // With no layer mappings in the settings, the NLCS mapping applies: theme laagspanning
        // gets code KL_LS and is drawn on KLIC_KL_LS.
        Assert.Contains(viewModel.Layers, m => m.Key == "laagspanning" && m.Code == "KL_LS");
        var cable = Assert.Single(viewModel.KlicDrawing.DrawingItemsPerGroup["laagspanning"]);
        Assert.Equal("KLIC_KL_LS", cable.LayerProperties.LayerName);
        // The cable's posList is 155005 463010 155055 463030, so its last vertex has X 155055.
        Assert.Equal(155055, cable.Coordinates.Last().X);
        Assert.Empty(program.Dialogs.Messages);
    }

    // The entities of a block (model space by default), read through the stand-in's own transaction.
    private static List<Entity> ModelSpace(TestProgram program, ObjectId block = default)
    {
        var database = program.Drawing.Database;
        using var transaction = database.TransactionManager.StartTransaction();
        // A default (null) ObjectId selects model space. Passing a block table record id reads
        // that block's definition instead, which is how the bound xref's contents are checked.
        var owner = (BlockTableRecord)transaction.GetObject(block.IsNull ? SymbolUtilityServices.GetBlockModelSpaceId(database) : block, OpenMode.ForRead);
        // The list is built while the transaction is still open, because the entities are opened
        // through it.
        return owner.Cast<ObjectId>().Select(id => (Entity)transaction.GetObject(id, OpenMode.ForRead)).ToList();
    }

    [Fact]
    public void Insert_DrawsTheBoundaryWithItsXData_AttachesTheXref_AndPlacesTheMergedImage()
    {
        using var program = new TestProgram(_server);
        // With the background image on, insert also merges the source images and places a raster
        // image clipped to the boundary.
        program.Settings.KlicSettings.IncludeBackgroundImage = true;
        var viewModel = Load(program, MakeDelivery(program.Folder));

        viewModel.CommandInsert.Execute(null);

        var entities = ModelSpace(program);
        // The boundary is the single polyline on the project boundary layer. Its XData holds the
        // application name, the type, the file name without extension and the number, in that
        // order.
        var border = Assert.Single(entities.OfType<Polyline>(), p => p.Layer == "X-XX-AL-GRENS_PROJECT-G");
        Assert.Equal(new[] { "Klicmelding_IXLEREX_20", "Type=DiggingMessage", "Name=GI_gebiedsinformatielevering_" + Number, "KlicNumber=" + Number },
            border.GetXDataForApplication("Klicmelding_IXLEREX_20").AsArray().Select(v => v.Value.ToString()));
        // The external reference is bound (the default setting), so its file is gone and its entities are in the block.
        var xref = Assert.Single(entities.OfType<BlockReference>(), b => b.Name == "Klicmelding_xref_" + Number);
        // A non-null extension dictionary on the reference holds the clip filter built from the
        // boundary.
        Assert.False(xref.ExtensionDictionary.IsNull, "the clip filter of the boundary");
        Assert.False(File.Exists(Path.Combine(program.Folder, $"Klicmelding_xref_{Number}.dwg")));
        Assert.Contains(ModelSpace(program, xref.BlockTableRecord), e => e is Polyline && e.Layer == "KLIC_KL_LS");
        using (var merged = new Bitmap(Path.Combine(program.Folder, $"Klicmelding_image_{Number}.png")))
        {
            // Red from ls.png at (1,1) and blue from ms.png at (2,2) both survive, so both sources
            // ended up in the merged image.
            Assert.Equal(Color.Red.ToArgb(), merged.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), merged.GetPixel(2, 2).ToArgb());
        }

        var image = Assert.Single(entities.OfType<RasterImage>());
        Assert.True(image.IsClipped);
        // Stretched over the boundary's extents (60 x 40 m, in the drawing's millimetres).
        Assert.Equal(border.GeometricExtents.MinPoint, image.Orientation.Origin);
        // A 60 m width becomes 60000 drawing units along X, and a 40 m height becomes 40000 along
        // Y.
        Assert.Equal(new Autodesk.AutoCAD.Geometry.Vector3d(60000, 0, 0), image.Orientation.Xaxis);
        Assert.Equal(new Autodesk.AutoCAD.Geometry.Vector3d(0, 40000, 0), image.Orientation.Yaxis);
    }

    [Fact]
    public void LoadedDeliveries_AreListed_ZoomedTo_AndRemoved()
    {
        using var program = new TestProgram(_server);
        var viewModel = Load(program, MakeDelivery(program.Folder));
        viewModel.CommandInsert.Execute(null);

        var message = Assert.Single(viewModel.LoadedMessages);
        Assert.Equal(Number, message.KlicNumber);
        var editor = program.Drawing.Editor;
        // Starting from a small view far from the delivery ensures the zoom has to move the view.
        editor.SetCurrentView(new ViewTableRecord { CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d(0, 0), Width = 10, Height = 10 });
        viewModel.CommandZoomToMessage.Execute(message);

        Assert.True(message.IsSelected);
        var border = ModelSpace(program).Single(e => e.Layer == "X-XX-AL-GRENS_PROJECT-G");
        // The boundary's centre (155030, 463020) in metres is (155030000, 463020000) in
        // millimetres.
        Assert.Equal(new Autodesk.AutoCAD.Geometry.Point2d(155030000, 463020000), editor.GetCurrentView().CenterPoint);
        // Zooming also leaves the boundary, and only it, as the implied selection.
        Assert.Equal(new[] { border.ObjectId }, editor.SelectImplied().Value.GetObjectIds());
        viewModel.CommandRemove.Execute(message);

        Assert.Empty(viewModel.LoadedMessages);
        // Removal deletes both the xref block reference and the boundary polyline from model
        // space.
        Assert.DoesNotContain(ModelSpace(program), e => e is BlockReference || e.Layer == "X-XX-AL-GRENS_PROJECT-G");
    }

    [Fact]
    public void OpenFile_WithLayerMappingsInTheSettings_UsesThoseInsteadOfTheNlcsMappings()
    {
        using var program = new TestProgram(_server);
        // A settings mapping for laagspanning replaces the NLCS one. The KLIC_ prefix is still
        // added, so KL_EIGEN becomes KLIC_KL_EIGEN.
        program.Settings.KlicSettings.LayerMappings = new List<IKlicLayerMapping>
        {
            new KlicLayerMapping("KL_EIGEN", new EntityColor(4, 0, 0, 0, false), "laagspanning", "CONTINUOUS", 0.3)
        };

        var viewModel = Load(program, MakeDelivery(program.Folder));

        Assert.Equal("KLIC_KL_EIGEN", viewModel.KlicDrawing.DrawingItemsPerGroup["laagspanning"].Single().LayerProperties.LayerName);
    }

    [Fact]
    public void OpenFile_OverTheMaximumSize_IsRefusedAndNothingIsLoaded()
    {
        using var program = new TestProgram(_server);
        var viewModel = CreateViewModel(program);
        // The maximum size is only known some time after construction, so the test waits for it
        // before sizing the file.
        WaitUntil(() => viewModel.MaxFileSize > 0);
        // A valid delivery, padded with white space after its root element to just over the maximum.
        var file = MakeDelivery(program.Folder);
        using (var stream = new FileStream(file, FileMode.Append))
        {
            // Writes 1 MiB of spaces at a time until the length passes MaxFileSize MiB. For
            // example, a limit of 50 stops just over 52,428,800 bytes. The 1024L keeps that
            // product in long arithmetic.
            var spaces = Enumerable.Repeat((byte)' ', 1024 * 1024).ToArray();
            while (stream.Length <= viewModel.MaxFileSize * 1024L * 1024)
            {
                stream.Write(spaces, 0, spaces.Length);
            }
        }

        program.Dialogs.Files.Enqueue(file);
        viewModel.CommandOpenFile.Execute(null);
        WaitUntil(() => !viewModel.IsLoading);

        Assert.False(viewModel.IsDataLoaded);
        // A refused upload shows exactly one message, with the request-failed text.
        Assert.Equal("Error_Description_Klic_RequestFailed", Assert.Single(program.Dialogs.Messages).Message);
    }

    [Fact]
    public void OpenFile_WhenTheProcessingJobFails_ShowsTheFailureAndNothingIsLoaded()
    {
        using var program = new TestProgram(_server);

        // This body has neither the IMKL namespace nor any features, so the processing job fails
        // and the error reaches the dialogs.
        var viewModel = Load(program, MakeDelivery(program.Folder, "<levering><klicMeldnummer>" + Number + "</klicMeldnummer></levering>"));

        Assert.False(viewModel.IsDataLoaded);
        Assert.False(viewModel.CanInsert);
        Assert.Equal("Error_Description_Klic_RequestFailed", Assert.Single(program.Dialogs.Messages).Message);
    }
}
