/*
 * Exercises the settings dialog through its command entry point, IxleRexCommands.IxleRexSettings.
 * TestDialogs applies each test's edits to the SettingsViewModel and then saves or cancels, and
 * the settings JSON file is read back after every round. OpenSettings sets the program's dialogs
 * and view model factory on AppManager, then clears the dialog manager again. Tests call it in
 * sequence, so each call starts from what the previous round left. The mapping tests poll with
 * SpinWait because theme and mapping lists load asynchronously. SlowTheme wraps the mapping
 * service and delays the answer for one theme to force an out-of-order load.
 */
using MELDERIA.IxleRex.AddIn;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Start;
using MELDERIA.IxleRex.Tests.Support;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Pdok;
using MELDERIA.IxleRex.ViewModels.Settings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Settings;

// GWWCADSETTINGS from its command (IxleRexCommands -> RibbonCommandHandler -> ViewModelFactory); the settings window
// is WPF, so TestDialogs stands in for it and acts on the view model as the user would.
[Collection("IXLEREX_SERVER")]
public class SettingsTests
{
    /// <summary>
    /// The collection fixture of IXLEREX_SERVER, passed in by xUnit through the constructor.
    /// </summary>
    private readonly LocalServer _server;

    public SettingsTests(LocalServer server) => _server = server;

    private static async Task<JObject> OpenSettings(TestProgram program, Action<SettingsViewModel> edit, bool save)
    {
        // Dialogs are reset before the new handler is set, so a handler from an earlier round
        // cannot run again.
        program.Dialogs.Reset();
        var closed = false;
        program.Dialogs.OnOpen = o =>
        {
            var settings = (SettingsViewModel)o;
            edit(settings);
            // SaveAndClose is the OK path; BeforeClose(null) closes without saving, which reverts
            // the edits.
            if (save) settings.SaveAndClose();
            else settings.BeforeClose(null);
            // Set only after the handler has finished, and the command below is awaited on this
            // flag.
            closed = true;
        };
        // The command is static, so this program's dialogs and factory are set on AppManager
        // before it runs.
        StartTests.SetAppManager(nameof(AppManager.DialogManager), program.Dialogs);
        StartTests.SetAppManager(nameof(AppManager.ViewModelFactory), program.ViewModelFactory);
        try
        {
            IxleRexCommands.IxleRexSettings();
            await StartTests.Until(() => closed);
        }
        finally
        {
            // The dialog manager is cleared even if the command throws; the factory is left in
            // place.
            StartTests.SetAppManager(nameof(AppManager.DialogManager), null);
        }
        // Returns the file as it stands on disk after the dialog closed, whether it saved or not.
        return JObject.Parse(File.ReadAllText(IxleRexSettings.SettingsFilePath));
    }

    // Settings: OK saves the edited settings to the file; Cancel reverts them.
    [Fact]
    public async Task EditSettings_OkSaves_CancelReverts()
    {
        using var program = new TestProgram(_server);

        var saved = await OpenSettings(program, s => s.GeneralSettingsViewModel.GeneralSettings.InsertToLocalUcs = true, true);
        Assert.True((bool)saved["GeneralSettings"]["InsertToLocalUcs"]);

        // Second round: the flag is edited back to false but cancelled, so both the setting in
        // memory and the file must still read true.
        saved = await OpenSettings(program, s => s.GeneralSettingsViewModel.GeneralSettings.InsertToLocalUcs = false, false);
        Assert.True(program.Settings.GeneralSettings.InsertToLocalUcs);
        Assert.True((bool)saved["GeneralSettings"]["InsertToLocalUcs"]);
    }

    // Mapping overrides: a KLIC colour and BGT and BRK line types become overrides in the file; reset and remove take
    // them out again.
    [Fact]
    public async Task MappingOverrides_AreSaved_AndReset()
    {
        using var program = new TestProgram(_server);
        // These are filled inside the dialog handler and checked against the file afterwards.
        string key = null;
        short defaultColor = 0;
        int brkId = 0, bgtId = 0;

        // Selects the BGT theme and waits for its mappings.
        static IEnumerable<IEditBgtMappingViewModel> Theme(IPdokMappingsViewModel pdok, string theme)
        {
            pdok.IsBgtSelected = true;
            // Waits up to 30 s for the theme list after BGT is switched on.
            SpinWait.SpinUntil(() => pdok.BgtThemes != null, 30000);
            pdok.SelectedTheme = pdok.BgtThemes.Single(t => t.Key == theme);
            // The list counts as ready only once every entry has the chosen theme's type, so an
            // older list for another theme is not taken for it.
            SpinWait.SpinUntil(() => pdok.BgtMappings?.All(m => m.BgtMapping.BgtType == theme) == true, 30000);
            return pdok.BgtMappings;
        }

        var saved = await OpenSettings(program, s =>
        {
            var klic = s.KlicSettingsViewModel.MappingsViewModel.Mappings.First();
            key = klic.Description;
            defaultColor = klic.Color.IndexAci;
            // Colour index 250 replaces the first KLIC mapping's colour; its description is the
            // key used to find it in the file.
            klic.Color = new EntityColor(250, 51, 51, 51, false);
            var pdok = s.PdokSettingsViewModel.PdokMappingsViewModel;
            var bgt = Theme(pdok, "wegdeel").First();
            bgtId = bgt.MappingId;
            bgt.LineTypeOverride = "DASHED";
            // Switches from BGT to BRK and waits for the BRK list before overriding its first line
            // type.
            pdok.IsBgtSelected = false;
            pdok.IsBrkSelected = true;
            SpinWait.SpinUntil(() => pdok.BrkMappings != null, 30000);
            var brk = pdok.BrkMappings.First();
            brkId = brk.MappingId;
            brk.LineTypeOverride = "DASHED";
        }, true);

        // The file keeps the KLIC colour by mapping key and the BRK and BGT overrides by mapping
        // id; the BGT override also records its theme.
        Assert.Equal(250, (int)saved["KlicSettings"]["LayerMappings"].Single(m => (string)m["Key"] == key)["Color"]["IndexAci"]);
        Assert.Equal("DASHED", (string)saved["PdokSettings"]["BrkOverrides"].Single(o => (int)o["Id"] == brkId)["LineType"]);
        Assert.Equal("wegdeel", (string)saved["PdokSettings"]["BgtOverrides"].Single(o => (int)o["Id"] == bgtId)["Theme"]);

        saved = await OpenSettings(program, s =>
        {
            var klic = s.KlicSettingsViewModel.MappingsViewModel;
            // Each mapping edited in the first round must show as modified when the dialog opens
            // again, before it is reset or removed.
            Assert.True(klic.Mappings.Single(m => m.Description == key).IsModified);
            klic.CommandReset.Execute(klic.Mappings.Single(m => m.Description == key));
            var pdok = s.PdokSettingsViewModel.PdokMappingsViewModel;
            var brk = pdok.BrkMappings.Single(m => m.MappingId == brkId);
            Assert.True(brk.IsModified);
            pdok.CommandRemoveOverride.Execute(brk);
            pdok.IsBrkSelected = false;
            Assert.True(Theme(pdok, "wegdeel").Single(m => m.MappingId == bgtId).IsModified);
            var shown = pdok.BgtMappings;
            // Answers the reset prompt with its reset-current command; the handler has to be set
            // before the command that opens the prompt.
            program.Dialogs.OnOpen = prompt => ((IBgtResetOverridesPromptViewModel)prompt).CommandResetCurrent.Execute(null);
            pdok.CommandResetOverrides.Execute(null);
            // The reset replaces the mappings list, and a reference comparison detects the new
            // list.
            SpinWait.SpinUntil(() => pdok.BgtMappings != shown, 30000);
        }, true);

        Assert.Equal(defaultColor, (short)saved["KlicSettings"]["LayerMappings"].Single(m => (string)m["Key"] == key)["Color"]["IndexAci"]);
        Assert.DoesNotContain(saved["PdokSettings"]["BrkOverrides"], o => (int)o["Id"] == brkId);
        // After this round no BGT override is left at all, not only the one for this id.
        Assert.Empty(saved["PdokSettings"]["BgtOverrides"]);
    }

    // KLIC mappings: after reset all, a mapping that is edited and then reset gets the service's default back.
    [Fact]
    public async Task KlicMappingReset_AfterResetAll_BringsBackTheDefault()
    {
        using var program = new TestProgram(_server);
        short defaultColor = 0, reset = 0;

        await OpenSettings(program, s =>
        {
            var klic = s.KlicSettingsViewModel.MappingsViewModel;
            // The colour taken before reset all is the default that a reset of the same mapping
            // must bring back.
            defaultColor = klic.Mappings.First().Color.IndexAci;
            klic.CommandResetAll.Execute(null);
            var mapping = klic.Mappings.First();
            mapping.Color = new EntityColor(250, 51, 51, 51, false);
            klic.CommandReset.Execute(mapping);
            reset = mapping.Color.IndexAci;
        }, false);

        Assert.Equal(defaultColor, reset);
    }

    // BGT mappings: a theme chosen while the list of the one before it is still loading; the chosen theme's list is the
    // one shown.
    [Fact]
    public async Task BgtThemeChosenWhileAnotherLoads_ShowsTheChosenThemesMappings()
    {
        using var program = new TestProgram(_server);
        var service = program.ServiceFactory.GetCreateMappingService(program.Settings.PdokSettings);
        // Theme keys come from the real service, and at least two are needed; the first is made
        // slow.
        var themes = (await service.GetThemes("Bgt")).Select(t => t.Key).ToList();
        var slow = new SlowTheme(service, themes[0]);
        var pdok = await PdokMappingsViewModel.Create(program.DocumentManager, program.ViewModelFactory, slow, program.Dialogs,
            program.Settings.PdokSettings);
        var shown = 0;
        // Counts every replacement of BgtMappings; the test expects two, one for each theme
        // chosen.
        pdok.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(pdok.BgtMappings)) Interlocked.Increment(ref shown); };
        pdok.IsBgtSelected = true;

        pdok.SelectedTheme = pdok.BgtThemes.Single(t => t.Key == themes[0]);
        // Waits until the slow theme's request has started, then picks the second theme while the
        // first answer is still about 2 s away.
        Assert.True(slow.Asked.Wait(30000));
        pdok.SelectedTheme = pdok.BgtThemes.Single(t => t.Key == themes[1]);

        Assert.True(SpinWait.SpinUntil(() => shown == 2, 30000));
        // The list shown at the end must be the second theme's, even though the first theme's
        // answer arrives later.
        Assert.All(pdok.BgtMappings, m => Assert.Equal(themes[1], m.BgtMapping.BgtType));
    }

    // The mapping service, answering later for one theme.
    private sealed class SlowTheme(IMappingService service, string theme) : IMappingService
    {
        /// <summary>
        /// Set when mappings for the slow theme are asked for, so the test can pick another theme
        /// during the delay.
        /// </summary>
        public ManualResetEventSlim Asked { get; } = new();

        public async Task<IEnumerable<IBgtMapping>> GetBgtMappings(string key)
        {
            // Only the chosen theme waits 2 s; every other key goes straight to the wrapped
            // service.
            if (key == theme)
            {
                Asked.Set();
                await Task.Delay(2000);
            }

            return await service.GetBgtMappings(key);
        }

        /// <summary>
        /// The remaining calls pass through to the wrapped service unchanged.
        /// </summary>
        public Task<IEnumerable<IBrkMapping>> GetBrkMappings() => service.GetBrkMappings();
        public Task<IEnumerable<IKlicLayerMapping>> GetKlicMappings() => service.GetKlicMappings();
        public Task<IEnumerable<IPdokTheme>> GetThemes(string topic) => service.GetThemes(topic);
    }
}
