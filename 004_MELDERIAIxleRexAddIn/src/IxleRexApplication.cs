/*
 * AutoCAD loads this class as the add-in's entry point and calls Initialize, which hands off to
 * InitializeAsync and returns at its first await. Startup runs in a fixed order: UI resource URIs,
 * AutoCAD version, assembly resolution, telemetry and logging, settings, the AppManager object
 * graph, website links and the version check. If the user did not choose to close from the update
 * dialog, it then removes legacy license files, registers the support folder, copies the template
 * and plot styles, builds the ribbon and palette, raises Initialized and sets IsInitialized.
 * Failures are logged and, once the message handler exists, also shown to the user.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AddIn.Components;
using MELDERIA.IxleRex.AddIn.Utils;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Utils;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.Enumerations;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Utils;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Exception = System.Exception;

namespace MELDERIA.IxleRex.AddIn
{
    public class IxleRexApplication : IExtensionApplication
    {
        #region Public properties
        public const string DisplayName = "IXLEREX";
        /// <summary>
        /// Raised once, just before IsInitialized becomes true, and only when startup was not cut
        /// short by the update dialog.
        /// </summary>
        public static event Action Initialized;
        /// <summary>
        /// CuixHelper waits on this flag before loading the menu; it stays false if startup fails
        /// or is stopped by the update dialog.
        /// </summary>
        public static bool IsInitialized { get; set; }
        public static Enumerations.AutoCADVersion AutoCADVersion { get; set; }
        /// <summary>
        /// Null until startup finishes successfully; the GWWCADPANEL command checks for that.
        /// </summary>
        public static Components.IxleRexPanel Panel { get; private set; }

        public static string AddInSourceFolder { get; private set; }

        /// <summary>
        /// Treats a COLORTHEME value of 0 as dark; any other value counts as light.
        /// </summary>
        public static bool IsDarkMode => (Int16)Application.GetSystemVariable("COLORTHEME") == 0;
        #endregion

        /// <summary>
        /// IExtensionApplication.Initialize is synchronous, so async void lets AutoCAD continue
        /// loading while startup awaits the link load and version check; InitializeAsync catches
        /// its own exceptions.
        /// </summary>
        public async void Initialize()
        {
            await InitializeAsync();
        }

        public void Terminate()
        {
        }

        #region Private properties
        private IMessageHandler _errorHandler;
        /// <summary>
        /// Set from the update dialog's IsClosingApplication; when true, all setup after the
        /// version check is skipped.
        /// </summary>
        private bool _shuttingDown = false;
        #endregion

        private async Task InitializeAsync()
        {
            try
            {
                // Strings
                Resource.UriStringResourcesEnUS = new Uri("/MELDERIA.IxleRex.UI;component/Text/StringResources.en-US.xaml", UriKind.RelativeOrAbsolute);
                Resource.UriStringResourcesNlNL = new Uri("/MELDERIA.IxleRex.UI;component/Text/StringResources.nl-NL.xaml", UriKind.RelativeOrAbsolute);
                Resource.ThirdPartyFileName = "3rd_party_licenses.txt";

                // Application.Version maps to the enum through AutoCADVersionHelper; the enum's
                // integer value, as text, becomes AutoCADInfo.Version.
                AutoCADVersion = AutoCADVersionHelper.ParseVersion(Application.Version);
                AutoCADInfo.Version = ((int)AutoCADVersion).ToString();

                // Null if the assembly location has no directory; both assembly resolution and the
                // panel icon depend on this folder.
                AddInSourceFolder = new FileInfo(typeof(AppManager).Assembly.Location)?.Directory?.FullName;

                // Lets the runtime load dependencies from the add-in folder; it is attached early
                // so later calls into dependent assemblies can be resolved from there.
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) => AssemblyHelper.ResolveAssemblyFromFile(e.Name, AddInSourceFolder);

                // Telemetry comes first because the logger and AppManager.Initialize both receive
                // TelemetryClient.
                AppManager.InitializeTelemetry();

                Logger.Initialize("AutoCAD", AutoCADInfo.Version, DisplayName, AppManager.TelemetryClient);

                var environment = AppEnvironment.Production;
                // Set before InitializeSettings so SettingsFilePath picks the production file
                // name.
                AppManager.Environment = environment;

                InitializeSettings();

                // Initialize all the handlers, factories etc.
                AppManager.Initialize(environment, (int)AutoCADVersion + "");

                // MessageHandler.Instance exists only after AppManager.Initialize; if anything
                // before this line throws, _errorHandler stays null and the catch only logs.
                _errorHandler = MessageHandler.Instance;

                // Links are loaded before the ribbon and panel exist, so help and feedback use the
                // fetched addresses when any were returned.
                await LoadWebsiteUrls();

                await RunVersionCheck();

                // When the user chose to close from the update dialog, no UI is created and
                // IsInitialized stays false.
                if (!_shuttingDown)
                {
                    // Remove the old license file from the legacy folder
                    RemoveOldLicenseFile();

                    // Add support folder
                    AddSupportFolder();

                    // Add template file
                    AddTemplateFile();

                    // Initialize the Wpf ribbon of IXLEREX to show in the UI.
                    if (ComponentManager.Ribbon == null)
                    {
                        // If the AutoCAD ribbon control does not exist yet, ribbon creation is
                        // deferred to ComponentManager.ItemInitialized.
                        ComponentManager.ItemInitialized += (s, args) => Ribbon.Create();
                    }
                    else
                    {
                        Ribbon.Create();
                    }

                    // The palette needs AppManager's view model factory, so it is built after
                    // AppManager.Initialize.
                    Panel = await MELDERIA.IxleRex.AddIn.Components.IxleRexPanel.Initialize();

                    Initialized?.Invoke();

                    // Subscribers to Initialized still see IsInitialized as false while the event
                    // runs.
                    IsInitialized = true;
                }
            }
            catch (Exception ex)
            {
                // {{0}} comes out of interpolation as a literal {0} placeholder for the logger.
                Logger.LogException(ex, $"{DisplayName} failed to initialize: {{0}}");

                if (_errorHandler != null)
                {
                    _errorHandler.ShowMessage(Core.Models.MessageOption.GenerateOkLogOptions(), "InitializeFailed");
                }
            }

            // Attached outside the try, so theme and workspace changes are handled even after a
            // failed startup.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// The legacy folder is moved only when the new settings folder is missing and the legacy
        /// one exists, so an existing new folder is never overwritten.
        /// </summary>
        private void InitializeSettings()
        {
            // NEW setting paths
            var newSettingsDir = System.IO.Path.GetDirectoryName(AppManager.SettingsFilePath);
            // OLD settings paths
            var oldSettingsDir = System.IO.Path.GetDirectoryName(AppManager.SettingsFilePath_OLD);
            if (!System.IO.Directory.Exists(newSettingsDir) && System.IO.Directory.Exists(oldSettingsDir))
            {
                // Directory.Move needs the target's parent to exist and the target itself to be
                // absent, so only the parent is created before moving.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(newSettingsDir));
                System.IO.Directory.Move(oldSettingsDir, newSettingsDir);
            }

            // Get default IXLEREX settings from file / or initialize defaults.
            var currentSettings = IxleRexSettings.LoadFromFile(AppManager.SettingsFilePath);

            // Relies on LoadFromFile also setting IxleRexSettings.LoadedSettings, which the handler
            // reads.
            currentSettings.GeneralSettings.LanguageChanged += GeneralSettings_LanguageChanged;
        }

        /// <summary>
        /// A workspace switch rebuilds the ribbon, while a theme change only recolours it.
        /// </summary>
        private void Application_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            switch (e.Name)
            {
                case "COLORTHEME":
                    Components.Ribbon.UpdateColorTheme();
                    break;
                case "WSCURRENT":
                    // Re-initialize the ribbon when switching the current workspace.
                    // This is basically what the AutoCAD app does when you change the workspace.
                    Components.Ribbon.Initialize();
                    break;
            }
        }

        /// <summary>
        /// Raised by the settings object InitializeSettings subscribed to; it refreshes the ribbon
        /// texts and the data clients' language.
        /// </summary>
        private void GeneralSettings_LanguageChanged()
        {
            Components.Ribbon.UpdateLanguages();
            AppManager.ClientFactory.UpdateClientLanguages(IxleRexSettings.LoadedSettings.GeneralSettings.Language);
        }

        private void AddSupportFolder()
        {
            // Opens the resource download dialog when the support folder (inside the resource
            // folder) is missing or empty.
            if (!Directory.Exists(ApplicationFolders.SupportFolder) || !Directory.EnumerateFileSystemEntries(ApplicationFolders.SupportFolder).Any())
            {
                // AddFolder below is called whether or not the dialog filled the folder.
                AppManager.DialogManager
                          .OpenDialog_SoftwareUpdates(new SoftwareUpdatesViewModel(AppManager.ResourceUpdateHelper, AppManager.DocumentManager, new ProcessHandler(), IxleRexSettings.LoadedSettings.GeneralSettings, false), true);
            }
            AppManager.SupportFolderHelper.AddFolder(ApplicationFolders.SupportFolder);

            // Remove the legacy supportfolder from the AutoCAD support profile path.
            AppManager.SupportFolderHelper.RemoveFolder(ApplicationFolders.SupportFolder_Legacy);
        }

        /// <summary>
        /// Copies the drawing template into AutoCAD's TemplatePath and the plot styles into the
        /// roamable plotters folder; copy errors are logged and do not stop startup.
        /// </summary>
        private void AddTemplateFile()
        {
            string fileName = "IXLEREX Template.dwt";
            var templateSourcePath = Path.Combine(ApplicationFolders.AssemblyFolder, fileName);
            var templateFolder = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.GetEnvironmentVariable("TemplatePath");
            string acadPlotStylesFolder = Path.Combine(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.RoamableRootFolder, "plotters", "Plot Styles");
            if (templateFolder == null)
            {
                // With an empty folder, Path.Combine returns the bare file name.
                templateFolder = string.Empty;
            }
            var templateDestinationPath = Path.Combine(templateFolder, fileName);

            try
            {
                if (ShouldCopyFile(templateSourcePath, templateDestinationPath))
                {
                    File.Copy(templateSourcePath, templateDestinationPath, true);

                }

                CopyTemplateSupportFiles(acadPlotStylesFolder);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"Copying of IXLEREX template {fileName} and supporting files has failed: {{0}}");
            }

            // Keep track of new default template file need if someone creates a new model drawing.
            IxleRex.Core.Constants.ApplicationFiles.TemplateFileName = fileName;
        }

        /// <summary>
        /// Copies every .ctb file found beside the assembly, each under the same file name, using
        /// the same size test as the template.
        /// </summary>
        private void CopyTemplateSupportFiles(string acadPlotStylesFolder)
        {
            if (!string.IsNullOrEmpty(acadPlotStylesFolder))
            {
                var plotStyleFiles = Directory.GetFiles(ApplicationFolders.AssemblyFolder, "*.ctb");

                foreach (var file in plotStyleFiles)
                {
                    var destinationPath = Path.Combine(acadPlotStylesFolder, Path.GetFileName(file));
                    if (ShouldCopyFile(file, destinationPath))
                    {
                        File.Copy(file, destinationPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies only when the source exists and the destination is missing or differs in length.
        /// Example: source 120 000 bytes and destination 118 000 means copy; both 120 000 means
        /// skip, even if the contents differ.
        /// </summary>
        private bool ShouldCopyFile(string templateSourcePath, string templateDestinationPath)
        {
            if (File.Exists(templateSourcePath))
            {
                if (!File.Exists(templateDestinationPath) ||
                    new FileInfo(templateSourcePath).Length != new FileInfo(templateDestinationPath).Length)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty result leaves Links as it was.
        /// </summary>
        private async Task LoadWebsiteUrls()
        {
            var websiteLinks = await AppManager.ServiceFactory.GetCreateGeneralInformationService().LoadWebsiteLinks();
            if (websiteLinks != null && websiteLinks.Any())
            {
                Links.Initialize(websiteLinks);
            }
        }

        /// <summary>
        /// A required update overrides the user's suppress setting. Example: suppressed and not
        /// required means no dialog; suppressed and required means the dialog is shown.
        /// </summary>
        private async Task RunVersionCheck()
        {
            var result = await AppManager.UpdateSoftwareHelper.CheckVersionAsync();

            if (!result.IsLatestVersion)
            {
                if (!IxleRexSettings.LoadedSettings.GeneralSettings.SuppressUpdateNotifications || result.UpdateRequired)
                {
                    var vm = new SoftwareUpdatesViewModel(AppManager.UpdateSoftwareHelper, AppManager.DocumentManager, new ProcessHandler(), IxleRexSettings.LoadedSettings.GeneralSettings, true);

                    AppManager.DialogManager.OpenDialog_SoftwareUpdates(vm, false);

                    // Read once OpenDialog_SoftwareUpdates returns.
                    _shuttingDown = vm.IsClosingApplication;
                }
            }
        }

        /// <summary>
        /// Exception objects that are not System.Exception are not logged.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                if (e.IsTerminating)
                {
                    Logger.LogException(ex, $"Unhandled exception caused the application to crash: {{0}} \r\n Please contact support.");
                }
                else
                {
                    Logger.LogException(ex, $"Unhandled exception has occurred: {{0}} \r\n Please contact support.");
                }
            }
        }

        /// <summary>
        /// Deletes *.lic files in the legacy license folder, then removes the folder only if no
        /// files remain; any error during deletion is swallowed so startup continues.
        /// </summary>
        private void RemoveOldLicenseFile()
        {
            // Legacy license folder is the current path with "MELDERIA" replaced by "Fabrikam".
            var originalFolder = ApplicationFolders.LicenseFolder.Replace("MELDERIA", "Fabrikam");
            if (Directory.Exists(originalFolder))
            {
                var files = Directory.GetFiles(originalFolder, "*.lic");
                try
                {
                    foreach (var item in files)
                    {
                        File.Delete(item);
                    }

                    // remove original folder if empty
                    if (!Directory.GetFiles(originalFolder).Any())
                    {
                        // Directory.Delete is not recursive, so a leftover subfolder makes it
                        // throw, and the empty catch absorbs that.
                        Directory.Delete(originalFolder);
                    }
                }
                catch { }
            }
        }
    }
}
