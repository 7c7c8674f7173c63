/*
 * Gathers the nine settings sections into one object that is read from and written to a single
 * JSON file. LoadFromFile records the path in the static SettingsFilePath, then either
 * deserializes the file or falls back to defaults, runs Initialize and publishes the result in
 * LoadedSettings. Initialize replaces missing sections with their defaults, initializes each one
 * and subscribes Save to every section's SaveRequested event, so a change in any section rewrites
 * the whole file. Save, OpenEdit and RevertChanges pass the call to each section in turn.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class IxleRexSettings
    {
        #region Delegates

        public delegate void OnSaveRequest();

        #endregion

        #region Static Methods

        /// <summary>
        /// Shared by every instance. Save and CreateDefault both write to this path, so it must be
        /// set before either runs, which LoadFromFile does first.
        /// </summary>
        public static string SettingsFilePath { get; set; }

        /// <summary>
        /// Assigned at the end of LoadFromFile. When loading rethrows, it keeps its previous value.
        /// </summary>
        public static IxleRexSettings LoadedSettings { get; set; }

        #endregion

        // Instance members
        public IxleRexSettings(NlcsSettings nlcsSettings, LibrarySettings librarySettings, TableSettings tableSettings,
            KlicSettings klicSettings, PdokSettings pdokSettings, GeneralSettings generalSettings,
            Buildings3DSettings buildings3DSettings, CheckerSettings checkerSettings, TaludSettings taludSettings)
        {
            // No argument is checked here; Initialize replaces null sections later. Json.NET also
            // builds instances through this constructor, since it is the only one, matching JSON
            // property names to these parameter names.
            NlcsSettings = nlcsSettings;
            LibrarySettings = librarySettings;
            TableSettings = tableSettings;
            KlicSettings = klicSettings;
            PdokSettings = pdokSettings;
            GeneralSettings = generalSettings;
            Buildings3DSettings = buildings3DSettings;
            CheckerSettings = checkerSettings;
            TaludSettings = taludSettings;
        }

        #region Sub-Settings

        public GeneralSettings GeneralSettings { get; set; }
        public NlcsSettings NlcsSettings { get; set; }
        public LibrarySettings LibrarySettings { get; set; }
        public TableSettings TableSettings { get; set; }
        public KlicSettings KlicSettings { get; set; }
        public PdokSettings PdokSettings { get; set; }
        public Buildings3DSettings Buildings3DSettings { get; set; }
        public CheckerSettings CheckerSettings { get; set; }
        public TaludSettings TaludSettings { get; set; }
        
        #endregion

        #region Static Methods

        public static IxleRexSettings LoadFromFile(string filePath)
        {
            // Set before anything else so that CreateDefault, which writes to SettingsFilePath,
            // targets this path on both fallback routes.
            SettingsFilePath = filePath;

            IxleRexSettings settings;

            //Checks is the specified file exists, if so attempt to create the settings object based upon it.
            if (File.Exists(filePath))
            {
                try
                {
                    var rawSettings = File.ReadAllText(filePath);
                    // An empty file deserializes to null, so the next line throws and the catch
                    // replaces it with defaults. This also covers the empty file left by the
                    // missing-file route when the default write failed there.
                    settings = JsonConvert.DeserializeObject<IxleRexSettings>(rawSettings);
                    // A section absent from the JSON arrives as null and Initialize replaces it
                    // with its default before wiring the save handlers.
                    settings.Initialize();
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception, "An unexpected error occurred while loading settings from file: {0}");
                    // Any read, parse or initialize failure is logged and answered with defaults,
                    // which CreateDefault writes to the same path.
                    settings = CreateDefault(filePath);
                }
            }
            //If the file was not found create a default settings instance.
            else
            {
                Logger.LogAction(LogLevel.LogWarning, "Settings file could not be located, creating default settings.");

                try
                {
                    var folderPath = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                    // The new file is closed at once so its handle is released before
                    // CreateDefault writes to it.
                    var fs = File.Create(filePath);
                    fs.Close();
                    settings = CreateDefault(filePath);
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception, "An unexpected error occurred while trying to create default settings: {0}");
                    // Unlike an unreadable file, a failure to create the folder or file is
                    // rethrown, so LoadedSettings is not set and the caller receives the
                    // exception.
                    throw;
                }
            }

            LoadedSettings = settings;
            return settings;
        }

        #endregion

        #region Save

        /// <summary>
        /// Returns the helper's result, or false with an error logged when no path has been
        /// recorded.
        /// </summary>
        public bool Save()
        {
            // Every section's BeforeSave runs before serialization, whether or not a path is set.
            BeforeSave();
            if (!string.IsNullOrEmpty(SettingsFilePath)) return FileHelper.WriteObjectToJsonFile(this, SettingsFilePath);

            Logger.LogAction(LogLevel.LogError, "Save action could not be completed because there is no specified save location.");
            return false;
        }

        private void BeforeSave()
        {
            GeneralSettings.BeforeSave();
            NlcsSettings.BeforeSave();
            LibrarySettings.BeforeSave();
            TableSettings.BeforeSave();
            KlicSettings.BeforeSave();
            PdokSettings.BeforeSave();
            Buildings3DSettings.BeforeSave();
            CheckerSettings.BeforeSave();
            TaludSettings.BeforeSave();
        }

        #endregion

        #region Edit

        /// <summary>
        /// Each section gets OpenEdit with its own type as the type argument. GeneralSettings and
        /// KlicSettings restore their own values in RevertChanges only when _copy is of that type.
        /// </summary>
        public void OpenEdit()
        {
            GeneralSettings.OpenEdit<GeneralSettings>();
            NlcsSettings.OpenEdit<NlcsSettings>();
            LibrarySettings.OpenEdit<LibrarySettings>();
            TableSettings.OpenEdit<TableSettings>();
            KlicSettings.OpenEdit<KlicSettings>();
            PdokSettings.OpenEdit<PdokSettings>();
            Buildings3DSettings.OpenEdit<Buildings3DSettings>();
            CheckerSettings.OpenEdit<CheckerSettings>();
            TaludSettings.OpenEdit<TaludSettings>();
        }

        /// <summary>
        /// Sections revert one after another, so an exception in one section stops the sections
        /// after it.
        /// </summary>
        public void RevertChanges()
        {
            GeneralSettings.RevertChanges();
            NlcsSettings.RevertChanges();
            LibrarySettings.RevertChanges();
            TableSettings.RevertChanges();
            KlicSettings.RevertChanges();
            PdokSettings.RevertChanges();
            Buildings3DSettings.RevertChanges();
            CheckerSettings.RevertChanges();
            TaludSettings.RevertChanges();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds every section from its own CreateDefault, initializes the whole object and writes
        /// it to the static SettingsFilePath.
        /// </summary>
        private static IxleRexSettings CreateDefault(string filePath)
        {
            var settings = new IxleRexSettings(NlcsSettings.CreateDefault(), LibrarySettings.CreateDefault(),
                TableSettings.CreateDefault(), KlicSettings.CreateDefault(), PdokSettings.CreateDefault(),
                GeneralSettings.CreateDefault(), Buildings3DSettings.CreateDefault(), CheckerSettings.CreateDefault(),
                TaludSettings.CreateDefault());
            // Wires the save events, so changes made after a default start are written too.
            settings.Initialize();

            try
            {
                FileHelper.WriteObjectToJsonFile(settings, SettingsFilePath);
            }
            catch (Exception exception)
            {
                // A failed write is only logged; the defaults are still returned and used.
                Logger.LogException(exception, "An unexpected error occurred while attempting to create settings file: {0}");
            }

            return settings;
        }

        /// <summary>
        /// Must run once per instance: each call adds another handler to every SaveRequested event,
        /// so one request would then save once per call. Both callers run it once on a fresh
        /// instance.
        /// </summary>
        private void Initialize()
        {
            // Null coalescing covers sections missing from the JSON. A section created here was
            // already initialized by its CreateDefault, so the call below reaches its
            // _hasInitialized guard a second time.
            NlcsSettings = NlcsSettings ?? NlcsSettings.CreateDefault();
            LibrarySettings = LibrarySettings ?? LibrarySettings.CreateDefault();
            TableSettings = TableSettings ?? TableSettings.CreateDefault();
            KlicSettings = KlicSettings ?? KlicSettings.CreateDefault();
            PdokSettings = PdokSettings ?? PdokSettings.CreateDefault();
            GeneralSettings = GeneralSettings ?? GeneralSettings.CreateDefault();
            Buildings3DSettings = Buildings3DSettings ?? Buildings3DSettings.CreateDefault();
            CheckerSettings = CheckerSettings ?? CheckerSettings.CreateDefault();
            TaludSettings = TaludSettings ?? TaludSettings.CreateDefault();

            // Sections are initialized before any handler is attached, so setters that run while
            // defaults are filled in cannot trigger Save through these subscriptions.
            NlcsSettings.Initialize();
            LibrarySettings.Initialize();
            TableSettings.Initialize();
            KlicSettings.Initialize();
            PdokSettings.Initialize();
            GeneralSettings.Initialize();
            Buildings3DSettings.Initialize();
            CheckerSettings.Initialize();
            TaludSettings.Initialize();

            //When the SaveRequested event is fired for the subSettings, save the settings file.
            GeneralSettings.SaveRequested += () => Save();
            NlcsSettings.SaveRequested += () => Save();
            LibrarySettings.SaveRequested += () => Save();
            TableSettings.SaveRequested += () => Save();
            KlicSettings.SaveRequested += () => Save();
            PdokSettings.SaveRequested += () => Save();
            Buildings3DSettings.SaveRequested += () => Save();
            CheckerSettings.SaveRequested += () => Save();
            TaludSettings.SaveRequested += () => Save();
        }

        #endregion
    }
}
