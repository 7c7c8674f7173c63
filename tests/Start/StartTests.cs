using System.Diagnostics;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AddIn;
using MELDERIA.IxleRex.AddIn.Cuix;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels;
using MELDERIA.IxleRex.ViewModels.Utils;
using Newtonsoft.Json.Linq;
using Xunit;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MELDERIA.IxleRex.Tests.Start;

// The start and the ribbon/command jobs below WPF: IxleRexApplication, AppManager, IxleRexPanel, Ribbon and the
// licence chain can't run under Mono, so each test starts from the first class below them (named per test).
[Collection("IXLEREX_SERVER")]
public class StartTests
{
    private readonly LocalServer _server;

    public StartTests(LocalServer server) => _server = server;

    // AppManager.Initialize can't be JIT-compiled under Mono (ImageUtils names WPF types), so the tests give AppManager
    // the parts of TestProgram's graph that the job reads, as Initialize would.
    internal static void SetAppManager(string property, object value) => typeof(AppManager).GetProperty(property).SetValue(null, value);

    internal static async Task Until(Func<bool> done)
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!done() && DateTime.UtcNow < deadline) await Task.Delay(50);
        Assert.True(done(), "timed out after 30 s");
    }

    private static string Run(string home, string address)
    {
        var bin = AppDomain.CurrentDomain.BaseDirectory;
        var start = new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "AutoCADHost.exe")}\" \"{Path.Combine(bin, "MELDERIA.IxleRex.AddIn.dll")}\" --timeout 30")
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        start.EnvironmentVariables["HOME"] = home;
        start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
        start.EnvironmentVariables["IXLEREX_SERVER"] = address;
        using var host = Process.Start(start);
        host.StandardInput.WriteLine("QUIT");
        host.StandardInput.Close();
        var error = host.StandardError.ReadToEndAsync();
        var output = host.StandardOutput.ReadToEndAsync();
        if (!host.WaitForExit(90000)) host.Kill();
        return output.Result + error.Result;
    }

    // The start, in the stand-in AutoCAD host: the settings folder of the old company name is moved once and loaded; a
    // new folder is never replaced, and an unreadable settings file gives way to the defaults.
    [Fact]
    public void Start_MovesTheOldSettingsFolderOnce_AndReplacesAnUnreadableFileByDefaults()
    {
        var address = _server.Use();
        var home = Path.Combine(Path.GetTempPath(), "ixlerex-home-" + Guid.NewGuid().ToString("N"));
        var oldFolder = Path.Combine(home, ".config", "Fabrikam Studio", "IXLEREX");
        var newFile = Path.Combine(home, ".config", "MELDERIA CAD & Company", "IXLEREX", "User settings - IXLEREX.json");
        try
        {
            Directory.CreateDirectory(oldFolder);
            File.WriteAllText(Path.Combine(oldFolder, "User settings - IXLEREX.json"), "{\"GeneralSettings\":{\"Scale\":500}}");

            var output = Run(home, address);

            Assert.Contains("Initialization finished.", output);
            Assert.False(Directory.Exists(oldFolder));
            Assert.Equal(500, (int)JObject.Parse(File.ReadAllText(newFile))["GeneralSettings"]["Scale"]);

            Directory.CreateDirectory(oldFolder);
            File.WriteAllText(Path.Combine(oldFolder, "User settings - IXLEREX.json"), "{\"GeneralSettings\":{\"Scale\":1000}}");
            File.WriteAllText(newFile, "{ not json");

            Run(home, address);

            Assert.True(Directory.Exists(oldFolder));
            Assert.Equal(200, (int)JObject.Parse(File.ReadAllText(newFile))["GeneralSettings"]["Scale"]);
        }
        finally
        {
            try { Directory.Delete(home, true); } catch (IOException) { }
        }
    }

    // The start's template step (IxleRexApplication.AddTemplateFile; the start reaches it only after
    // AppManager.Initialize): the drawing template goes to AutoCAD's template folder and the plot styles to its Plot
    // Styles folder.
    [Fact]
    public void Start_CopiesTheTemplateAndPlotStyles()
    {
        var services = HostApplicationServices.Current;
        var template = Path.Combine(services.GetEnvironmentVariable("TemplatePath"), "IXLEREX Template.dwt");
        var plotStyle = Path.Combine(services.RoamableRootFolder, "plotters", "Plot Styles", "IXLEREX.ctb");
        File.Delete(template);
        File.Delete(plotStyle);

        typeof(IxleRexApplication).GetMethod("AddTemplateFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new IxleRexApplication(), null);

        Assert.True(File.Exists(template));
        Assert.True(File.Exists(plotStyle));
    }

    // The software update, from SoftwareUpdatesViewModel (its window is WPF): an out-of-date version is checked and its
    // installer downloaded.
    [Fact]
    public async Task SoftwareUpdate_ChecksAndDownloadsTheInstaller()
    {
        using var program = new TestProgram(_server);
        var helper = new UpdateSoftwareHelper("2.4.0.0", "production", "IXLEREX", "2024");
        Assert.False((await helper.CheckVersionAsync()).IsLatestVersion);
        var update = new SoftwareUpdatesViewModel(helper, program.DocumentManager, new ProcessHandler(), program.Settings.GeneralSettings, true);

        update.CommandDownload.Execute(null);
        await Until(() => update.DownloadHasFinished || update.DownloadHasFailed);

        Assert.True(update.DownloadHasFinished);
        Assert.StartsWith("IXLEREX 2.5.0.0 for AutoCAD 2024", File.ReadAllText(Path.Combine(Path.GetTempPath(), "IXLEREX_2024_2.5.0.0.msi")));
    }

    // The NLCS resource package, from the resource updater AppManager builds (no installed version) and
    // SupportFolderHelper over the stand-in's support path: the resource installer is downloaded, the support folder
    // added and the legacy one removed.
    [Fact]
    public async Task ResourcePackage_IsDownloaded_AndTheSupportFolderSet()
    {
        using var program = new TestProgram(_server);
        var files = AcadApplication.AcadApplication.GetType().GetProperty("Preferences").GetValue(AcadApplication.AcadApplication);
        files = files.GetType().GetProperty("Files").GetValue(files);
        var supportPath = files.GetType().GetProperty("SupportPath");
        supportPath.SetValue(files, "C:\\Fonts;" + ApplicationFolders.SupportFolder_Legacy);
        var helper = new UpdateSoftwareHelper("-", "production", "GWWRES", "*");
        var update = new SoftwareUpdatesViewModel(helper, program.DocumentManager, new ProcessHandler(), program.Settings.GeneralSettings, false);

        update.CommandDownload.Execute(null);
        await Until(() => update.DownloadHasFinished || update.DownloadHasFailed);
        var folders = new SupportFolderHelper();
        folders.AddFolder(ApplicationFolders.SupportFolder);
        folders.RemoveFolder(ApplicationFolders.SupportFolder_Legacy);

        Assert.True(helper.IsUpdateRequired);
        Assert.True(update.DownloadHasFinished);
        Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "GWWRES_1.4.0.0.msi")));
        Assert.Equal("C:\\Fonts;" + ApplicationFolders.SupportFolder, supportPath.GetValue(files));
    }

    // The info window, from InfoViewModel.Create (its window is WPF; UserInfo is left out: the licence chain names WPF
    // types).
    [Fact]
    public async Task InfoWindow_ShowsVersionsLinksAndLicences()
    {
        using var program = new TestProgram(_server);
        var address = _server.Use();
        Links.Initialize(await program.ServiceFactory.GetCreateGeneralInformationService().LoadWebsiteLinks());
        // The start gives the bare name; xunit runs a shadow copy of Desktop.Common, so the test names the build folder's file.
        Resource.ThirdPartyFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "3rd_party_licenses.txt");
        var helper = new UpdateSoftwareHelper("2.4.0.0", "production", "IXLEREX", "2024");
        await helper.CheckVersionAsync();

        var info = await InfoViewModel.Create(helper, null, program.DocumentManager, MessageHandler.Instance, new ProcessHandler(),
            program.ServiceFactory.GetCreateVersionService(), "IXLEREX 2024", "(c)", "MELDERIA");

        Assert.True(info.NewVersionAvailable);
        Assert.Equal(("2.4.0.0", "5.0", "AHN4", "v2024.02.28"), (info.CurrentVersion, info.NlcsVersions, info.AhnVersion, info.Bag3DVersion));
        Assert.Equal(address + "/site/bag3d/v2024.02.28", info.Bag3DReleaseNotesUrl);
        Assert.Equal(address + "/site/eula", info.EULA);
        Assert.NotEmpty(info.ThirdPartyText);
    }

    // Help and feedback, from the links that the start loads (LoadWebsiteUrls: GeneralInformationService, then
    // Links.Initialize): help and feedback link to the server's pages.
    [Fact]
    public async Task HelpAndFeedback_LinkToTheServedPages()
    {
        using var program = new TestProgram(_server);
        Links.Initialize(await program.ServiceFactory.GetCreateGeneralInformationService().LoadWebsiteLinks());

        foreach (var link in new[] { Links.WebsiteInstructionVideos, Links.WebsiteSendFeedback })
            Assert.StartsWith(_server.Use() + "/site/", link);
    }

    // AppManager.Initialize builds the document manager while AutoCAD already has the drawing open.
    [Fact]
    public void DocumentManager_BuiltWithADrawingOpen_HasItAsTheActiveDocument()
    {
        using var program = new TestProgram(_server);

        var manager = new DocumentManager(CoreApplication.DocumentManager, program.EntityFactory, new ProcessHandler(), program.ServiceContainer);

        Assert.Same(program.Drawing, manager.ActiveDocument?.Unwrap());
    }

    // The menu file, from CuixHelper (AppManager.Initialize can't run): GWWCADCUI loads IxleRex.cuix on the next idle
    // and refreshes the workspace.
    [Fact]
    public void MenuFile_IsLoadedOnIdle()
    {
        using var program = new TestProgram(_server);
        SetAppManager(nameof(AppManager.DocumentManager), program.DocumentManager);
        IxleRexApplication.IsInitialized = true;
        try
        {
            IxleRexCommands.IxleRexCui();
            typeof(CoreApplication).GetMethod("RaiseIdle", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            var groups = ((Autodesk.AutoCAD.Interop.AcadApplication)AcadApplication.AcadApplication).MenuGroups;
            Assert.Contains("IxleRex", groups.Cast<Autodesk.AutoCAD.Interop.AcadMenuGroup>().Select(g => g.Name));
            Assert.Contains(program.Drawing.PendingCommands, c => c.Contains("_WSCURRENT"));
        }
        finally
        {
            IxleRexApplication.IsInitialized = false;
            SetAppManager(nameof(AppManager.DocumentManager), null);
        }
    }

    // The start's version check (IxleRexApplication.RunVersionCheck; the start can't reach it under Mono): a required
    // update is shown even when update notifications are suppressed, an optional one is not.
    [Theory]
    [InlineData("1.0.0.0", true)]
    [InlineData("2.4.0.0", false)]
    public async Task VersionCheck_ShowsARequiredUpdateDespiteSuppressedNotifications(string installed, bool shown)
    {
        using var program = new TestProgram(_server);
        program.Settings.GeneralSettings.SuppressUpdateNotifications = true;
        SetAppManager(nameof(AppManager.UpdateSoftwareHelper), new UpdateSoftwareHelper(installed, "production", "IXLEREX", "2024"));
        SetAppManager(nameof(AppManager.DialogManager), program.Dialogs);
        SetAppManager(nameof(AppManager.DocumentManager), program.DocumentManager);
        try
        {
            var check = typeof(IxleRexApplication).GetMethod("RunVersionCheck", BindingFlags.NonPublic | BindingFlags.Instance);
            await (Task)check.Invoke(new IxleRexApplication(), null);

            Assert.Equal(shown, program.Dialogs.Opened.OfType<SoftwareUpdatesViewModel>().Any());
        }
        finally
        {
            SetAppManager(nameof(AppManager.DialogManager), null);
            SetAppManager(nameof(AppManager.DocumentManager), null);
        }
    }
}
