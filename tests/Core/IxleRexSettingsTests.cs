/*
 * Loads settings from a JSON file in a temporary folder unique to each test instance, and checks
 * which values are kept, migrated, defaulted and written back. The fields capture the language and
 * UI culture at construction, and Dispose restores both and deletes the folder.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Core;

public class IxleRexSettingsTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format, 32 hex digits without hyphens, keeps each instance's folder apart.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "ixlerex-settings-" + Guid.NewGuid().ToString("N"));
    private string SettingsFile => Path.Combine(_folder, "settings.json");
    // Loading settings sets the process language and the thread's UI culture; other tests keep theirs.
    private readonly MELDERIA.Desktop.Common.Models.Language _language = Resource.CurrentLanguage;
    private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

    public void Dispose()
    {
        Resource.CurrentLanguage = _language;
        Thread.CurrentThread.CurrentUICulture = _uiCulture;
        if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
    }

    [Fact]
    public void LoadFromFile_KeepsStoredValues_MigratesOldOnes_AndSavesLaterChanges()
    {
        Directory.CreateDirectory(_folder);
        // The stored library path sits under an old vendor folder; after loading, the same file
        // name is expected under the new vendor folder.
        var oldLibrary = Path.Combine(_folder, "Oldvendor Labs", "library.json");
        File.WriteAllText(SettingsFile, new JObject
        {
            ["GeneralSettings"] = new JObject { ["Scale"] = 500, ["Language"] = new JObject { ["CultureInfoName"] = "en-US" } },
            ["LibrarySettings"] = new JObject { ["LibrarySaveLocation"] = oldLibrary },
        }.ToString());

        // Loading also makes the returned instance the LoadedSettings.
        var settings = IxleRexSettings.LoadFromFile(SettingsFile);

        Assert.Same(settings, IxleRexSettings.LoadedSettings);
        // The stored number 500 maps to PlotScale.S500.
        Assert.Equal(PlotScale.S500, settings.GeneralSettings.Scale);
        Assert.Equal(Path.Combine(_folder, "Newvendor Studio", "library.json"), settings.LibrarySettings.LibrarySaveLocation);
        // Sections missing from the file get their defaults.
        Assert.Equal(NlcsAspect.Top, settings.NlcsSettings.AspectLastSelected);
        Assert.NotNull(settings.CheckerSettings.Repair_FixLineWeights);

        // No save is called: the change alone must rewrite the file, with S1000 stored as the
        // integer 1000.
        settings.GeneralSettings.Scale = PlotScale.S1000;

        var saved = JObject.Parse(File.ReadAllText(SettingsFile));
        Assert.Equal(1000, (int)saved["GeneralSettings"]["Scale"]);
        Assert.Equal(settings.LibrarySettings.LibrarySaveLocation, (string)saved["LibrarySettings"]["LibrarySaveLocation"]);
    }

    [Fact]
    public void LoadFromFile_MissingFile_CreatesItsFolderAndWritesDefaults()
    {
        // The folder does not exist yet here.
        var settings = IxleRexSettings.LoadFromFile(SettingsFile);

        Assert.Equal(TextHeight.T18, settings.GeneralSettings.TextHeight);
        // Reloading reads the file the first load wrote, so the same defaults come back.
        var reloaded = IxleRexSettings.LoadFromFile(SettingsFile);
        Assert.Equal(TextHeight.T18, reloaded.GeneralSettings.TextHeight);
        Assert.Equal(settings.LibrarySettings.LibrarySaveLocation, reloaded.LibrarySettings.LibrarySaveLocation);
    }
}
