/*
 * Builds the add-in's single object graph and holds it in static properties: CAD wrappers,
 * factories, update helpers, dialogs and view models, all wired to one shared ServiceContainer.
 * IxleRexApplication first calls InitializeTelemetry, then sets Environment and loads
 * IxleRexSettings, and only then calls Initialize. That order matters because Initialize passes
 * TelemetryClient and IxleRexSettings.LoadedSettings into the factories it builds. Inside
 * Initialize, each object is created after the objects it takes as constructor arguments. Other
 * classes then read the properties directly, and the two settings paths let startup move an
 * existing settings folder to the current location before loading it.
 */
using System;
using System.IO;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AddIn.Cuix;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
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
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.UI;
using MELDERIA.IxleRex.Users.Proxies;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.AddIn
{
    public static class AppManager
    {
        /// <summary>
        /// Set at the end of Initialize, so the object graph and the telemetry client are built once.
        /// </summary>
        private static bool _isInitialized;
        /// <summary>
        /// One container is created per Initialize run and handed to BlockHandler, EntityFactory,
        /// DocumentManager, ServiceFactory, CustomTooltips and CollectObjectsHelper, so they all
        /// share the same instance.
        /// </summary>
        public static ServiceContainer ServiceContainer { get; private set; }
        /// <summary>
        /// Public setter: IxleRexApplication assigns it before loading settings so SettingsFilePath
        /// resolves for the right environment; Initialize later assigns the same value again.
        /// </summary>
        public static AppEnvironment Environment { get; set; }
        /// <summary>
        /// Holds the AutoCAD version enum's integer as text, as passed by IxleRexApplication; it is
        /// forwarded to the software update helper.
        /// </summary>
        public static string AppYear { get; private set; }
        public static IDocumentManager DocumentManager { get; private set; }
        public static ISelectionHandler SelectionHandler { get; private set; }
        public static IBlockHandler BlockHandler { get; private set; }
        public static IClientFactory ClientFactory { get; private set; }
        public static IEntityFactory EntityFactory { get; private set; }
        public static IServiceFactory ServiceFactory { get; private set; }
        public static Users.Interfaces.IUserServiceFactory UserServiceFactory { get; private set; }
        public static Desktop.Common.Interfaces.IUpdateSoftwareHelper UpdateSoftwareHelper { get; private set; }
        /// <summary>
        /// Second update helper, built by InitializeResourceUpdater; AddSupportFolder hands it to
        /// the update dialog when the support folder is missing or empty.
        /// </summary>
        public static Desktop.Common.Interfaces.IUpdateSoftwareHelper ResourceUpdateHelper { get; private set; }
        public static IDialogManager DialogManager { get; private set; }
        public static IViewModelFactory ViewModelFactory { get; private set; }
        public static IRepairHandler RepairHandler { get; private set; }
        public static IDocumentFactory DocumentFactory { get; private set; }
        public static ILanguageResourceManager LanguageResourceManager { get; private set; }
        public static ISupportFolderHelper SupportFolderHelper { get; private set; }
        /// <summary>
        /// Only InitializeTelemetry assigns this; if that has not run before Initialize,
        /// ViewModelFactory receives null.
        /// </summary>
        public static Desktop.Common.Interfaces.ITelemetryClient TelemetryClient { get; private set; }
        public static ILayerUtils LayerUtils { get; private set; }

        /// <summary>
        /// Example: in Production the file is "User settings - IXLEREX.json"; in Staging the
        /// environment name is appended, giving "User settings - IXLEREX Staging.json". The folder
        /// sits under the user's ApplicationData folder.
        /// </summary>
        public static string SettingsFilePath
        {
            get
            {
                var localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var appEnvironment = "User settings - IXLEREX";
                if (Environment != AppEnvironment.Production)
                {
                    appEnvironment += $" {Environment}";
                }

                return System.IO.Path.Combine(localAppData, "MELDERIA CAD & Company", "IXLEREX", $"{appEnvironment}.json");
            }
        }
        /// <summary>
        /// Same file name as SettingsFilePath but under the legacy vendor folder;
        /// InitializeSettings uses only its directory, as the source of a one-time move.
        /// </summary>
        public static string SettingsFilePath_OLD
        {
            get
            {
                var localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var appEnvironment = "User settings - IXLEREX";
                if (Environment != AppEnvironment.Production)
                {
                    appEnvironment += $" {Environment}";
                }

                return System.IO.Path.Combine(localAppData, "Fabrikam Studio", "IXLEREX", $"{appEnvironment}.json");
            }
        }

        /// <summary>
        /// Runs once. The flag is set only at the end, so if any constructor throws, it stays false
        /// and a later call rebuilds everything with a new ServiceContainer.
        /// </summary>
        public static void Initialize(AppEnvironment environment, string appYear)
        {
            if (!_isInitialized)
            {
                ServiceContainer = new ServiceContainer();
                Environment = environment;
                AppYear = appYear;

                // One process handler is shared by BlockHandler and DocumentManager.
                Desktop.Common.Interfaces.IProcessHandler processHandler = new ProcessHandler();

                #region Initialize CAD stuff
                BlockHandler = new BlockHandler(processHandler, ServiceContainer);
                ClientFactory = new ClientFactory();
                EntityFactory = new EntityWrapperFactory(BlockHandler, ServiceContainer);
                UserServiceFactory = new UserServiceFactory();
                // Wraps AutoCAD's own document manager; SelectionHandler and ImageUtils are built
                // on this wrapper, so it must exist first.
                DocumentManager = new DocumentManager(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, EntityFactory, processHandler, ServiceContainer);
                SelectionHandler = new SelectionHandler(DocumentManager);
                LayerUtils = new LayerUtils();
                RepairHandler = new RepairHandler(LayerUtils);
                DocumentFactory = new DocumentFactory();
                IColorUtils colorUtils = new ColorUtils();
                IImageUtils imageUtils = new ImageUtils(DocumentManager);
                LanguageResourceManager = new LanguageResourceManager();
                SupportFolderHelper = new SupportFolderHelper();

                // ServiceFactory
                ServiceFactory = new ServiceFactory(DocumentManager,
                                                    ClientFactory,
                                                    EntityFactory,
                                                    UserServiceFactory,
                                                    SelectionHandler,
                                                    RepairHandler,
                                                    DocumentFactory,
                                                    colorUtils,
                                                    LanguageResourceManager,
                                                    SupportFolderHelper,
                                                    LayerUtils,
                                                    ServiceContainer,
                                                    IxleRexSettings.LoadedSettings.GeneralSettings,
                                                    IxleRexSettings.LoadedSettings.PdokSettings);

                // Software update handler
                var environmentString = Environment == AppEnvironment.Staging ? "staging" : Environment.ToString().ToLower();
                // The add-in's update check uses the executing assembly's version, the lowercase
                // environment name (for example "production") and the AppYear string.
                UpdateSoftwareHelper = new UpdateSoftwareHelper(AssemblyHelper.GetCurrentVersion(System.Reflection.Assembly.GetExecutingAssembly()),
                                                                environmentString,
                                                                "IXLEREX",
                                                                AppYear);

                // Resource updates use the same environment string but a separate helper.
                ResourceUpdateHelper = InitializeResourceUpdater(environmentString);

                DialogManager = new DialogManager();

                ViewModelFactory = new ViewModelFactory(DocumentManager,
                                                        IxleRexSettings.LoadedSettings,
                                                        ServiceFactory,
                                                        DialogManager,
                                                        LanguageResourceManager,
                                                        imageUtils,
                                                        TelemetryClient,
                                                        Environment);
                // MessageHandler needs both the dialog manager and the view model factory;
                // IxleRexApplication reads MessageHandler.Instance right after this method
                // returns.
                MessageHandler.Initialize(DialogManager, ViewModelFactory);

                new CustomTooltips(DocumentManager, ServiceContainer);

                AutoCADUtils.Initialize(colorUtils, imageUtils);

                // Static hand-off of the shared container to a helper that is not constructed
                // here.
                CollectObjectsHelper.ServiceContainer = ServiceContainer;
                #endregion
                // Set last, so a failure anywhere above leaves the manager able to initialize
                // again.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Must run before Initialize, because Logger.Initialize and the ViewModelFactory both take
        /// TelemetryClient. Once Initialize has completed, the guard makes this a no-op.
        /// </summary>
        public static void InitializeTelemetry()
        {
            if (!_isInitialized)
            {
                TelemetryClient = new Desktop.Common.Models.ApplicationInsightsClient(Data.Constants.Links.ApplicationInsightsConnectionString);
                // Initialize the relaycommand telemetry logging
                Desktop.Common.Models.RelayCommand.InitializeTelemetry(TelemetryClient);
            }
        }

        /// <summary>
        /// Builds the resource update helper with fixed arguments; only the environment string
        /// varies.
        /// </summary>
        private static Desktop.Common.Interfaces.IUpdateSoftwareHelper InitializeResourceUpdater(string environmentString)
        {
            var applicationName = ApplicationFolders.ResourceFolder.Substring(ApplicationFolders.ResourceFolder.Length - 3);
            return new UpdateSoftwareHelper("-", environmentString, "GWWRES", "*");
        }
    }
}
