using Autodesk.AutoCAD.ApplicationServices;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADWrappers;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Core;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Services;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.Data.Clients;
using MELDERIA.IxleRex.Users.Proxies;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Utils;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MELDERIA.IxleRex.Tests.Support;

/// <summary>
/// The program's object graph as AppManager.Initialize joins it, over the AutoCAD stand-in's drawing and the local
/// back end. Left out are the classes that can't load under Mono (no WPF): ImageUtils, ColorUtils' dialogs,
/// DialogManager and LanguageResourceManager; TestDialogs and TestTexts take the place of the last two.
/// Each instance opens a new drawing, saved in its own temp folder, and a settings file of its own.
/// </summary>
public sealed class TestProgram : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "ixlerex-" + Guid.NewGuid().ToString("N"));
    public Document Drawing { get; }
    public IxleRexSettings Settings { get; }
    public ServiceContainer ServiceContainer { get; } = new();
    public ClientFactory ClientFactory { get; } = new();
    public DocumentManager DocumentManager { get; }
    public EntityWrapperFactory EntityFactory { get; }
    public SelectionHandler SelectionHandler { get; }
    public ServiceFactory ServiceFactory { get; }
    public TestDialogs Dialogs { get; } = TestDialogs.Shared;
    public TestTexts Texts { get; } = new();
    public ViewModelFactory ViewModelFactory { get; }

    public TestProgram(LocalServer server = null, bool saveDrawing = true)
    {
        server?.Use();
        Directory.CreateDirectory(Folder);
        // The NLCS resource package is installed: SetCurrentLayer reads the line type files of its support folder.
        Directory.CreateDirectory(ApplicationFolders.SupportFolder);
        Settings = IxleRexSettings.LoadFromFile(Path.Combine(Folder, "User settings - IXLEREX.json"));

        var processHandler = new ProcessHandler();
        var blockHandler = new BlockHandler(processHandler, ServiceContainer);
        EntityFactory = new EntityWrapperFactory(blockHandler, ServiceContainer);
        DocumentManager = new DocumentManager(CoreApplication.DocumentManager, EntityFactory, processHandler, ServiceContainer);
        Drawing = CoreApplication.DocumentManager.Add("");
        if (saveDrawing)
        {
            var fileName = Path.Combine(Folder, "Drawing.dwg");
            Drawing.CloseAndSave(fileName);
            Drawing = CoreApplication.DocumentManager.Open(fileName, false);
        }

        SelectionHandler = new SelectionHandler(DocumentManager);
        var layerUtils = new LayerUtils();
        ServiceFactory = new ServiceFactory(DocumentManager, ClientFactory, EntityFactory, new UserServiceFactory(), SelectionHandler,
            new RepairHandler(layerUtils), new DocumentFactory(), new ColorUtils(), Texts, new SupportFolderHelper(), layerUtils,
            ServiceContainer, Settings.GeneralSettings, Settings.PdokSettings);
        ViewModelFactory = new ViewModelFactory(DocumentManager, Settings, ServiceFactory, Dialogs, Texts, null, null, AppEnvironment.Production);
        MessageHandler.Initialize(Dialogs, ViewModelFactory);
        Dialogs.Reset();
        CollectObjectsHelper.ServiceContainer = ServiceContainer;
    }

    public IDocument Document => DocumentManager.ActiveDocument;

    /// <summary>Queues answers for the drawing's prompts (points, object ids, numbers, keywords, PromptStatus).</summary>
    public void Answer(params object[] answers)
    {
        foreach (var answer in answers)
        {
            Drawing.Editor.Answers.Enqueue(answer);
        }
    }

    public void Dispose()
    {
        if (!Drawing.IsDisposed)
        {
            Drawing.CloseAndSave(Path.Combine(Folder, "Closed.dwg"));
        }

        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
