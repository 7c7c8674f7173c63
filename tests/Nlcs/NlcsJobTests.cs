/*
 * Exercises the NLCS layer, symbol, hatching, text-style and custom-library jobs against the
 * shared local server, with one TestProgram per test. Its internal static helpers do the shared
 * groundwork: building services and the panel, adding lines, texts and symbol drawings, polling
 * for a condition, and reading the drawing or the saved library file. NlcsInsertBrowserTests
 * reuses these helpers. Where a selector can't be driven, a test calls the service and document
 * methods below it directly. It then checks the drawing database, the user settings file or the
 * library file.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Extensions;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings.Models;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Nlcs;
using MELDERIA.IxleRex.ViewModels.Nlcs.Selectors;
using MELDERIA.IxleRex.ViewModels.Settings.Nlcs;
using MELDERIA.IxleRex.ViewModels.Utils;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Nlcs;

// The selectors and the symbol/hatching inserts can't be driven from their view models here: every selection goes
// through SelectableNlcsItem, which holds WPF types. Those jobs start at the services and the document below them.
[Collection("IXLEREX_SERVER")]
public class NlcsJobTests
{
    private readonly LocalServer _server;

    public NlcsJobTests(LocalServer server) => _server = server;

    internal static INlcsService Service(TestProgram p) => p.ServiceFactory.GetCreateNlcsService();

    /// <summary>
    /// The library service gets the shared message handler and the program's library settings.
    /// Those settings hold the save location that LibraryFile reads.
    /// </summary>
    internal static ICustomLibraryService Library(TestProgram p) =>
        p.ServiceFactory.GetCreateCustomLibraryService(MessageHandler.Instance, null, p.Settings.LibrarySettings);

    // The NLCS panel as ViewModelFactory.CreateIxleRexViewModel builds it.
    internal static NlcsViewModel Panel(TestProgram p, NlcsSettingsViewModel settings)
    {
        // The three selectors and the panel all receive the same settings view model and settings
        // objects, as the view-model factory wires them.
        var s = p.Settings;
        var layers = new NlcsLayerSelector(p.DocumentManager, p.Dialogs, p.Texts, p.SelectionHandler, p.ViewModelFactory, Service(p), Library(p), settings, s.NlcsSettings);
        var symbols = new NlcsSymbolSelector(p.DocumentManager, p.Dialogs, p.Texts, p.SelectionHandler, p.ViewModelFactory, Service(p), Library(p), settings, s.GeneralSettings, s.NlcsSettings);
        var hatchings = new NlcsHatchingSelector(p.DocumentManager, p.Dialogs, p.Texts, p.SelectionHandler, p.ViewModelFactory, Service(p), Library(p), settings, s.NlcsSettings);
        // Create is awaited synchronously, so the panel is fully initialised when returned.
        return NlcsViewModel.Create(p.Dialogs, p.DocumentManager, p.ViewModelFactory, settings, Service(p), Library(p), p.SelectionHandler,
            layers, symbols, hatchings, s.GeneralSettings, s.NlcsSettings).GetAwaiter().GetResult();
    }

    internal static void WaitFor(Func<bool> done)
    {
        // Polls every 50 ms for up to 20 s. The final assert re-runs the condition, so a timeout
        // fails with the message timed out.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!done() && DateTime.UtcNow < deadline) Thread.Sleep(50);
        Assert.True(done(), "timed out");
    }

    internal static ObjectId AddLine(TestProgram p, string layer)
    {
        // The line from (0,0) to (10,0) goes through the program's document wrapper and entity
        // factory, with colour index 7, CONTINUOUS and weight 0.25. Its handle is then turned back
        // into a native ObjectId for the AutoCAD-side reads.
        using var tr = p.Document.StartTransaction();
        var line = p.EntityFactory.CreateLine(tr, p.Document.Database, new Coordinate(0, 0), new Coordinate(10, 0),
            new LayerProperties(0, "", layer, EntityColor.ByIndex(7), "CONTINUOUS", 0.25, null));
        tr.Commit();
        return (ObjectId)p.Document.Database.ConvertToObjectId(line.Handle);
    }

    internal static T Read<T>(TestProgram p, Func<Transaction, T> read)
    {
        // The transaction ends when Read returns, so the delegates extract plain values such as
        // names, strings or colour indexes.
        using var tr = p.Drawing.Database.TransactionManager.StartTransaction();
        return read(tr);
    }

    internal static string CurrentLayer(TestProgram p) => Read(p, tr => ((LayerTableRecord)tr.GetObject(p.Drawing.Database.Clayer, OpenMode.ForRead)).Name);

    internal static string LayerOf(TestProgram p, ObjectId id) => Read(p, tr => ((Entity)tr.GetObject(id, OpenMode.ForRead)).Layer);

    [Fact]
    public void PickedLayerIsActivatedWithTheSelection_AndFavouritesAreKeptInTheSettings()
    {
        using var program = new TestProgram(_server);
        var line = AddLine(program, "0");
        var service = Service(program);
        // The layer is found under its N name, and GetLayer rebuilds it from "B", "XX" and "G".
        // This turns N-XX-WE-RIJBAAN-G into B-XX-WE-RIJBAAN-G, as the final asserts expect.
        var picked = service.FindLayerByName("N-XX-WE-RIJBAAN-G").GetAwaiter().GetResult();
        Assert.True(picked.HasBeenFound);
        var layer = service.GetLayer(picked.MainGroup, picked.Id, "B", "XX", "G").GetAwaiter().GetResult();
        program.Drawing.Editor.SetImpliedSelection(new[] { line });

        // NlcsSelectorBase.ActivateSelectionLayer(true), below the selector.
        using (var tr = program.Document.StartTransaction(true))
        {
            // Makes the rebuilt layer current with its colour, linetype and weight. It then moves
            // every implied-selection entity onto it, all in one transaction that takes effect on
            // commit.
            program.Document.Database.SetCurrentLayer(tr, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);
            foreach (var entity in program.Document.Editor.SelectImplied(tr, DBObjectOpenMode.ForWrite))
            {
                entity.UpdateLayer(tr, layer.LayerName);
            }

            tr.Commit();
        }

        var nlcs = program.Settings.NlcsSettings;
        var item = new NlcsItem(picked.Id, picked.Layer, picked.MainGroup, null);
        // The item starts as recently used. Toggling it as a favourite leaves the recent list
        // empty in the saved file.
        nlcs.RecentlyUsed_Layers = new[] { item };
        var selector = new NlcsLayerSelector(program.DocumentManager, program.Dialogs, program.Texts, program.SelectionHandler, program.ViewModelFactory,
            service, Library(program), new NlcsSettingsViewModel(program.Settings.GeneralSettings, nlcs), nlcs);
        // The toggle writes the user settings file, which is read back below.
        selector.CommandToggleFavourite.Execute(item);

        Assert.Equal("B-XX-WE-RIJBAAN-G", CurrentLayer(program));
        Assert.Equal("B-XX-WE-RIJBAAN-G", LayerOf(program, line));
        // The saved favourite keeps the N-status name it was found under, not the B layer made
        // current.
        var saved = JObject.Parse(File.ReadAllText(Path.Combine(program.Folder, "User settings - IXLEREX.json")))["NlcsSettings"];
        Assert.Empty(saved["RecentlyUsed_Layers"]);
        Assert.Equal("N-XX-WE-RIJBAAN-G", (string)Assert.Single(saved["Favourites_Layers"])["Layer"]["LayerName"]);
    }

    // A symbol drawing: a circle and one attribute, as the library's .dwg files hold them.
    internal static string SymbolFile(string folder, string name)
    {
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, name + ".dwg");
        // Database(true, true) builds a default drawing with no document attached. SaveAs later
        // writes it in the current DWG version.
        using var db = new Database(true, true);
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            // A 0.5 radius circle at the origin and an attribute definition tagged NUMMER with
            // default 0. That attribute is what the attributes dialog fills on insert.
            foreach (Entity e in new Entity[] { new Circle(Point3d.Origin, Vector3d.ZAxis, 0.5), new AttributeDefinition { Tag = "NUMMER", TextString = "0" } })
            {
                model.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
            }

            tr.Commit();
        }

        db.SaveAs(path, DwgVersion.Current);
        return path;
    }

    /// <summary>
    /// Returns only the block references in model space. The position check below expects them in
    /// the order they were inserted.
    /// </summary>
    internal static List<BlockReference> Blocks(TestProgram p) => Read(p, tr =>
    {
        var db = p.Drawing.Database;
        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
        return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().ToList();
    });

    /// <summary>
    /// The block was read in an earlier transaction. Only its attribute ids are opened here, to
    /// collect each attribute's text.
    /// </summary>
    internal static List<string> Attributes(TestProgram p, BlockReference block) =>
        Read(p, tr => block.AttributeCollection.Cast<ObjectId>().Select(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).TextString).ToList());

    [Fact]
    public void PickedSymbolIsInsertedWithItsAttributes_UntilThePlacementIsCancelled()
    {
        using var program = new TestProgram(_server);
        var found = Service(program).FindSymbolByName("TE-BOOM_LOOF").GetAwaiter().GetResult();
        Assert.True(found.HasBeenFound);
        var folder = Path.Combine(program.Folder, found.MainGroup);
        // The drawing is saved as <main group>/<insert name>.dwg inside the program folder, and
        // that folder is what InsertSymbol receives.
        SymbolFile(folder, found.Insert.FullName);
        // The scale factor follows from the general plot scale and the document's units.
        var scale = found.Insert.GetScaleFactor(program.Settings.GeneralSettings.Scale, program.Document.Units);
        // The attributes dialog sets the single attribute to 7 and turns on KeepUsingSameValues
        // before saving. The second placement then reuses 7 without reopening the dialog, which
        // Assert.Single on Opened confirms.
        program.Dialogs.OnOpen = vm => { var a = (IBlockAttributesViewModel)vm; a.Attributes.Single().Value = "7"; a.KeepUsingSameValues = true; ((ViewModelBase)vm).SaveAndClose(); };
        // Queues two point and angle pairs as prompt answers. The blocks end up at X 10 and 30.
        program.Answer(new Point3d(10, 20, 0), 0.0, new Point3d(30, 20, 0), 0.0);

        // NlcsSymbolSelector.Activate, below the selector.
        var handler = program.ViewModelFactory.CreateBlockAttributeHandler(program.Document);
        // Counts placements until InsertSymbol first returns false, which happens here after the
        // second one.
        var placed = 0;
        while (program.Document.InsertSymbol(handler, folder, found.Insert.FullName, scale)) placed++;

        Assert.Equal(2, placed);
        Assert.Single(program.Dialogs.Opened);
        var blocks = Blocks(program);
        Assert.Equal(new[] { 10.0, 30.0 }, blocks.Select(b => b.Position.X));
        Assert.All(blocks, b => Assert.Equal(new[] { "7" }, Attributes(program, b)));
    }

    [Fact]
    public void PickedHatchingIsStartedOnItsLayer()
    {
        using var program = new TestProgram(_server);
        var found = Service(program).FindHatchByName("GW-TALUD").GetAwaiter().GetResult();
        Assert.True(found.HasBeenFound);

        // NlcsHatchingSelector.Activate, below the selector.
        using (var tr = program.Document.StartTransaction(true))
        {
            // Makes the hatching's own layer current before the command starts, as the selector's
            // Activate does.
            program.Document.Database.SetCurrentLayer(tr, found.Layer.LayerName, found.Layer.Color, found.Layer.LineType, found.Layer.LineWeight);
            tr.Commit();
        }

        // InsertHatching sets HPNAME to the pattern and queues a -BHATCH command line. The asserts
        // read both.
        program.Document.InsertHatching(found.Insert.FullName);

        Assert.Equal("N-XX-GW-TALUD-A", CurrentLayer(program));
        Assert.Equal("GW-TALUD", Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HPNAME"));
        Assert.Equal("-BHATCH O D L N ", program.Drawing.PendingCommands.Last());
    }

    [Fact]
    public void TextDimensionAndMultileader_AreStartedInTheNlcsStylesOfScaleAndTextHeight()
    {
        using var program = new TestProgram(_server);
        // All three main groups are set to WE, so each insert resolves its style and layer in that
        // group.
        program.Settings.NlcsSettings.TextMainGroupLastSelected = "WE";
        program.Settings.NlcsSettings.DimensionMainGroupLastSelected = "WE";
        program.Settings.NlcsSettings.MultileaderMainGroupLastSelected = "WE";
        var panel = Panel(program, new NlcsSettingsViewModel(program.Settings.GeneralSettings, program.Settings.NlcsSettings));
        // The live list the panel's commands append to, so WaitFor sees entries as they arrive.
        var commands = program.Drawing.PendingCommands;

        panel.CommandInsertText.Execute(null);
        // The current layer is read right after each command appears, before the next insert
        // changes it.
        WaitFor(() => commands.Contains("TEXT\n"));
        var textLayer = CurrentLayer(program);
        panel.CommandInsertDimension.Execute(null);
        WaitFor(() => commands.Contains("DIM\n"));
        var dimensionLayer = CurrentLayer(program);
        // The options dialog switches the arrow to Bol. The selected multileader style is replaced
        // with one whose name contains BOL, which WaitFor polls for.
        program.Dialogs.OnOpen = vm => ((StyleSettingsViewModel)vm).NlcsSettings.LastSelected_MultileaderOptions_Arrow = NlcsMultileaderArrow.Bol;
        panel.CommandEditMultileaderOptions.Execute(null);
        WaitFor(() => panel.SelectedMultileaderStyle.StyleName.Contains("BOL"));
        panel.CommandInsertMultileader.Execute(null);
        WaitFor(() => commands.Contains("MLEADER\n"));

        Assert.Equal("N-BH-WE-TEKST-T18", textLayer);
        Assert.Equal("N-BH-WE-MAATVOERING-M", dimensionLayer);
        Assert.Equal("N-BH-WE-VERWIJZING-T18", CurrentLayer(program));
        var styles = Read(program, tr => ((TextStyleTable)tr.GetObject(program.Drawing.Database.TextStyleTableId, OpenMode.ForRead)).Cast<ObjectId>()
            .Select(id => ((TextStyleTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToList());
        // The text and dimension styles the inserts created are in the drawing's style tables, and
        // the dimension style is the current one.
        Assert.Contains("NLCS-TXT-ISO-T18-200", styles);
        Assert.Equal("NLCS-DIM-ISO-T18-200-PIJL-0-0", Read(program, tr => ((DimStyleTableRecord)tr.GetObject(program.Drawing.Database.Dimstyle, OpenMode.ForRead)).Name));
        Assert.EndsWith("-T18-200-BOL", panel.SelectedMultileaderStyle.StyleName);
    }

    [Fact]
    public void StatusDisciplineAndAspect_MoveTheSelectionToTheRenamedLayer()
    {
        using var program = new TestProgram(_server);
        var line = AddLine(program, "N-XX-WE-RIJBAAN-G");
        var nlcs = program.Settings.NlcsSettings;
        var panel = Panel(program, new NlcsSettingsViewModel(program.Settings.GeneralSettings, nlcs));
        program.Drawing.Editor.SetImpliedSelection(new[] { line });

        var layers = new List<string>();
        // Runs one panel command on the UI thread and records the line's layer, so layers holds
        // the name after each step.
        void Update(ICommand command)
        {
            UiThread.Run(() => command.Execute(null));
            layers.Add(LayerOf(program, line));
        }

        nlcs.StatusLastSelected = NlcsStatus.B;
        Update(panel.CommandUpdateStatus);
        nlcs.DisciplineLastSelected = NlcsDiscipline.WE;
        Update(panel.CommandUpdateDiscipline);
        nlcs.AspectLastSelected = NlcsAspect.Profile;
        Update(panel.CommandUpdateAspect);

        // Each change rewrites one part of the name. Status B replaces the first part, discipline
        // WE the second, and Profile adds D to the aspect: N-XX-WE-RIJBAAN-G becomes
        // B-XX-WE-RIJBAAN-G, then B-WE-WE-RIJBAAN-G, then B-WE-WE-RIJBAAN-GD.
        Assert.Equal(new[] { "B-XX-WE-RIJBAAN-G", "B-WE-WE-RIJBAAN-G", "B-WE-WE-RIJBAAN-GD" }, layers);

        Assert.Equal("B-WE-WE-RIJBAAN-GD", CurrentLayer(program));
        // The layer the line now sits on has colour index 8. The -1 branch would show that LayerId
        // did not open as a layer.
        Assert.Equal(8, Read(program, tr => ((Entity)tr.GetObject(line, OpenMode.ForRead)).LayerId.GetObject(OpenMode.ForRead) is LayerTableRecord l ? l.Color.ColorIndex : -1));
    }

    internal static ObjectId AddText(TestProgram p, string styleName, string layer)
    {
        var style = Service(p).FindTextStyleByName(styleName).GetAwaiter().GetResult();
        // SetTextStyle returns the style's handle in the drawing, which is later converted to an
        // ObjectId for the native text.
        var handle = p.Document.SetTextStyle(style).GetAwaiter().GetResult().Value;
        using var tr = p.Document.StartTransaction();
        // The text's layer is made current first, so it exists before the DBText is assigned to
        // it.
        p.Document.Database.SetCurrentLayer(tr, layer, EntityColor.ByIndex(7), "CONTINUOUS", 0.18);
        tr.Commit();
        var db = p.Drawing.Database;
        // The DBText itself is added through a native transaction, with its style id set directly.
        using var native = db.TransactionManager.StartTransaction();
        var model = (BlockTableRecord)native.GetObject(((BlockTable)native.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        var text = new DBText { TextString = "Rijbaan", Layer = layer, TextStyleId = (ObjectId)p.Document.Database.ConvertToObjectId(handle) };
        var id = model.AppendEntity(text);
        native.AddNewlyCreatedDBObject(text, true);
        native.Commit();
        return id;
    }

    [Fact]
    public void ScaleChange_RestylesTheSelectedText()
    {
        using var program = new TestProgram(_server);
        var general = program.Settings.GeneralSettings;
        // Starting at 1:200 without annotative scaling puts the text in a plain -200 style. The
        // change below has to swap it for a non-annotative -500 style.
        general.Scale = PlotScale.S200;
        general.UseAnnotativeScaling = false;
        var id = AddText(program, "NLCS-TXT-ISO-T18-200", "N-XX-WE-TEKST-T18");
        var panel = Panel(program, new NlcsSettingsViewModel(general, program.Settings.NlcsSettings));
        program.Drawing.Editor.SetImpliedSelection(new[] { id });

        // Changing the scale on the UI thread is what makes the panel restyle the selected text.
        UiThread.Run(() => general.Scale = PlotScale.S500);
        (string Style, double Height, double StyleSize, AnnotativeStates Annotative) Text() => Read(program, tr =>
        {
            var text = (DBText)tr.GetObject(id, OpenMode.ForRead);
            var record = (TextStyleTableRecord)tr.GetObject(text.TextStyleId, OpenMode.ForRead);
            return (text.TextStyleName, text.Height, record.TextSize, record.Annotative);
        });

        var (style, height, size, annotative) = Text();
        Assert.EndsWith("-T18-500", style);
        Assert.Equal(AnnotativeStates.False, annotative);
        Assert.Equal(size, height, 6);
        // Expected height is 1.8 × scale × millimetre factor. At 1:500 in a millimetre drawing
        // that is 1.8 × 500 × 1 = 900. The text height and its style's size must agree to 6
        // decimals.
        Assert.Equal(1.8 * 500 * UnitHelper.GetConversionFactor(Units.Millimeters, program.Document.Units), height, 6);
    }

    // The library file as saved; read again while a save is being written.
    internal static JArray LibraryFile(TestProgram p, string list)
    {
        // Retries after IO errors or unparsable JSON while a save is being written, 50 ms apart.
        // Attempts 0 to 19 are caught, and a failure on attempt 20 propagates.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                var text = File.ReadAllText(p.Settings.LibrarySettings.LibrarySaveLocation);
                // An empty file reads as an empty list.
                return text.Length == 0 ? new JArray() : (JArray)JObject.Parse(text)[list];
            }
            catch (Exception e) when (attempt < 20 && (e is IOException || e is Newtonsoft.Json.JsonException))
            {
                Thread.Sleep(50);
            }
        }
    }

    internal static INlcsItemViewModel Child(NlcsObjectBrowserViewModel browser, int id)
    {
        INlcsItemViewModel found = null;
        // Copies the groups and their items before searching, so collections still being filled
        // are not enumerated while they change.
        WaitFor(() => (found = browser.ItemGroups.ToList().SelectMany(g => g.Items.ToList()).FirstOrDefault(i => i.Id == id)) != null);
        return found;
    }

    [Fact]
    public void CustomLayers_AreCreatedMovedDuplicatedAndRemovedInTheLibraryFile()
    {
        using var program = new TestProgram(_server);
        var browser = (NlcsObjectBrowserViewModel)program.ViewModelFactory.GetCreateNlcsBrowserViewModel(NlcsObjectBrowserType.Layer).GetAwaiter().GetResult();
        var wegen = browser.SelectableMainGroups.Single(g => g.MainGroupKey == "WE");
        browser.SearchMainGroup = wegen;
        browser.SearchTerm = "rijbaan";
        UiThread.Run(() => browser.CommandSearch.Execute(null));
        var rijbaan = Assert.Single(browser.SearchResults);
        // The dialog handler names the created layer Busbaan and the duplicate Busbaan twee. The
        // library stores them upper-cased, as the asserts show.
        var names = new Queue<string>(new[] { "Busbaan", "Busbaan twee" });
        program.Dialogs.OnOpen = vm => ((ICustomLayerViewModel)vm).Name = names.Dequeue();
        JToken Custom(string name) => LibraryFile(program, "LibraryObjects").SingleOrDefault(o => (string)o["CustomName"] == name);

        // Creating a child of rijbaan opens the name dialog once and saves BUSBAAN to the library
        // file.
        UiThread.Run(() => browser.CommandCreateChild.Execute(rijbaan));
        var id = (int)Custom("BUSBAAN")["Id"];
        browser.SelectedMainGroup = wegen;
        browser.SelectedListItem = Child(browser, 20);
        var busbaan = Child(browser, id);
        UiThread.Run(() => browser.CommandCut.Execute(busbaan));
        // Pasting the cut layer onto item 21 makes 21 its parent in the library file.
        UiThread.Run(() => browser.CommandPaste.Execute(Child(browser, 21)));
        var moved = (int)Custom("BUSBAAN")["ParentId"];
        UiThread.Run(() => browser.CommandDuplicate.Execute(busbaan));
        // Duplicating takes the second name from the dialog. Removing the original then leaves
        // only BUSBAAN TWEE, under the same parent 21.
        UiThread.Run(() => browser.CommandRemove.Execute(busbaan));

        Assert.Equal(21, moved);
        var kept = Assert.Single(LibraryFile(program, "LibraryObjects"));
        Assert.Equal("BUSBAAN TWEE", (string)kept["CustomName"]);
        Assert.Equal(21, (int)kept["ParentId"]);
        // The dialog opened twice, once for creation and once for duplication.
        Assert.Equal(2, program.Dialogs.Opened.OfType<ICustomLayerViewModel>().Count());
    }

    // A status, discipline or aspect change renames a custom layer through its library entry, found by the layer's
    // name; also one made straight under a main group, whose name has no root.
    [Fact]
    public void CustomLayerMadeUnderAMainGroup_IsFoundByItsLayerName()
    {
        using var program = new TestProgram(_server);
        var library = Library(program);
        var custom = library.CreateObject("WE");
        custom.CustomName = "BUSBAAN";
        library.SaveLibraryObject(custom);

        // The name is built from the main group, RootName and CustomName. FindByName must map it
        // back to the same saved object, which Assert.Same checks by reference.
        var layerName = Service(program).GetCustomLayerName("WE", custom.RootName, custom.CustomName, "", "G").GetAwaiter().GetResult();

        Assert.Same(custom, library.FindByName(layerName));
    }

    [Fact]
    public void CustomSymbolFromADrawing_AndHatchingFromAPatFile_AreAddedToTheLibrary()
    {
        using var program = new TestProgram(_server);
        var service = Service(program);
        var library = Library(program);
        var symbol = library.CreateSymbol(service.GetObjectById("TE", 42).GetAwaiter().GetResult());
        symbol.Name = "BANK";
        // UpdateName stores the composed name STE-BANK_HOUT-SO as FullName. The drawing copied
        // into Symbols is then named after it.
        symbol.UpdateName(service.GetCustomSymbolName("", symbol.Bib, symbol.Name, "HOUT", null, null, null, null, null, true, false, false).GetAwaiter().GetResult());
        library.SaveSymbol(symbol, SymbolFile(program.Folder, "bank"));

        var hatching = library.CreateHatching(service.GetObjectById("GW", 10).GetAwaiter().GetResult());
        hatching.Name = "STORT";
        hatching.UpdateName(service.GetCustomHatchingName("", hatching.Bib, hatching.Name, null, null, null, null, null, null, false, false, false).GetAwaiter().GetResult());
        var pat = Path.Combine(program.Folder, "stort.pat");
        // A minimal pattern: a header line with name and description, then one line family at 45
        // degrees from origin 0,0 with offset 0,2.
        File.WriteAllText(pat, "*stort, Granulaat\n45, 0,0, 0,2\n");
        // The preview the dialog renders with the WPF image utilities, which can't run here.
        File.WriteAllBytes(Path.Combine(library.LibraryFolder, "Images", hatching.FullName + ".png"), new byte[0]);
        // SaveHatching copies the pattern under the full name with the header renamed, so the file
        // starts with *AGW-STORT, Granulaat.
        library.SaveHatching(hatching, pat);

        Assert.Equal("STE-BANK_HOUT-SO", symbol.FullName);
        Assert.Equal("STE-BANK_HOUT-SO", (string)Assert.Single(LibraryFile(program, "Symbols"))["FullName"]);
        Assert.True(File.Exists(Path.Combine(library.LibraryFolder, "Symbols", "STE-BANK_HOUT-SO.dwg")));
        Assert.Equal("AGW-STORT", (string)Assert.Single(LibraryFile(program, "Hatchings"))["FullName"]);
        Assert.StartsWith("*AGW-STORT, Granulaat", File.ReadAllText(Path.Combine(library.LibraryFolder, "Hatchings", "AGW-STORT.pat")));
    }
}
