using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Notifications;
using MELDERIA.IxleRex.ViewModels.Pdok;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.Tests.Pdok;

/// <summary>
/// The PDOK tab and the notifications tab joined as ViewModelFactory.CreateIxleRexViewModel joins them; the panel view
/// model itself can't load under Mono (its Tools tab holds a WPF text box view model), so the tests start one level below.
/// </summary>
public sealed class PdokTab
{
    public TestProgram Program { get; }
    public PdokViewModel Pdok { get; private set; }
    public NotificationViewModel Notifications { get; private set; }
    public IPdokService PdokService { get; private set; }

    private PdokTab(TestProgram program) => Program = program;

    public static async Task<PdokTab> Open(TestProgram program)
    {
        var tab = new PdokTab(program);
        var sf = program.ServiceFactory;
        var settings = program.Settings;
        var pdokService = tab.PdokService = sf.GetCreatePdokService(settings.PdokSettings);
        var drawHandler = sf.GetCreateDrawHandler(settings.GeneralSettings);
        tab.Notifications = new NotificationViewModel(program.ViewModelFactory, sf.GetCreateSignalRService(), drawHandler,
            sf.GetCreateAerialPhotoService(MessageHandler.Instance, settings.PdokSettings), sf.GetCreateBuilding3DService(settings.Buildings3DSettings), program.Dialogs);
        var map = program.ViewModelFactory.CreateMapViewModel();
        var nap = await NapHeightsViewModel.Create(program.DocumentManager, pdokService, map, sf.GetCreateNapService(), program.SelectionHandler,
            drawHandler, settings.GeneralSettings, settings.PdokSettings, MessageHandler.Instance, program.Texts);
        tab.Pdok = await PdokViewModel.Create(program.DocumentManager, program.SelectionHandler, program.Dialogs, program.ViewModelFactory, pdokService,
            map, nap, settings.GeneralSettings, settings.PdokSettings, MessageHandler.Instance, program.Texts, null);
        return tab;
    }

    /// <summary>Draws the polygon on the tab's map and inserts it, as SendRequest does first; the view model's area follows.</summary>
    public async Task<IPolyline> InsertMapSelection(IEnumerable<ICoordinate> polygon)
    {
        Pdok.MapViewModel.SelectedPolygon = polygon;
        await Pdok.MapViewModel.InsertSelection();
        return Pdok.SelectedArea;
    }

    /// <summary>Runs a panel command (they are fire-and-forget) and waits until the condition holds, at most 30 s.</summary>
    public static async Task<bool> Until(Func<bool> condition, int seconds = 30)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!Holds(condition))
        {
            if (DateTime.UtcNow > deadline) return false;
            await Task.Delay(100);
        }

        return true;
    }

    // The hub's thread fills the jobs list while it is read here (in the program, the dispatcher keeps the two apart):
    // a read that meets a change counts as "not yet".
    private static bool Holds(Func<bool> condition)
    {
        try { return condition(); }
        catch (InvalidOperationException) { return false; }
    }

    /// <summary>Waits until every job of the notifications tab has ended (inserted, failed, cancelled or errored), at most 30 s.</summary>
    public Task<bool> Settle() => Until(() => Notifications.CloudJobs.All(j =>
        !j.IsRunning && !j.IsDownloading && (j.HasDownloaded || j.HasFailed || j.IsCancelled || j.ErrorMessage != null)));

    public List<T> ModelSpace<T>() where T : Entity => ModelSpace<T>(Program.Drawing.Database);

    /// <summary>The entities of the block (a bound or attached external reference) of that name.</summary>
    public List<T> BlockEntities<T>(string blockName) where T : Entity
    {
        var db = Program.Drawing.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
        var block = (BlockTableRecord)tr.GetObject(table[blockName], OpenMode.ForRead);
        return block.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
    }

    public static List<T> ModelSpace<T>(Database db) where T : Entity
    {
        using var tr = db.TransactionManager.StartTransaction();
        var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
        return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
    }
}
