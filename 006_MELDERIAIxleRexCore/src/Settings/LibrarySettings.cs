/*
 * Holds the path of a library file and lets a consumer check paths through the RequestValidation
 * event. With no stored path, Initialize creates or reuses an empty file beside the settings file;
 * otherwise it rewrites the stored path. RevertChanges and ValidateFile both pass a path to
 * RequestValidation, but only ValidateFile reads the handler's verdict.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class LibrarySettings : SettingsBase
    {
        // Properties
        public string LibrarySaveLocation { get; set; }

        // Events
        public event Action<string, Action<bool>> RequestValidation;

        // Fields
        private const string _defaultLibraryFileName = "Custom NLCS objects.json";

        // Methods
        public static LibrarySettings CreateDefault()
        {
            var defaultSettings = new LibrarySettings();
            defaultSettings.Initialize();
            return defaultSettings;
        }

        public override void Initialize()
        {
            if (string.IsNullOrEmpty(LibrarySaveLocation))
            {
                InitializeLibraryFile();
            }
            else
            {
                // This runs on every Initialize call, because this class does not check
                // _hasInitialized. A stored path keeps its location, but one fixed substring in it
                // is replaced by another.
                LibrarySaveLocation = LibrarySaveLocation.Replace("Oldvendor Labs", "Newvendor Studio");
            }

            base.Initialize();
        }

        public override void RevertChanges()
        {
            var copy = _copy as LibrarySettings;

            // Nothing happens when no edit snapshot exists or the path is unchanged. The callback
            // passed below does nothing, so the handler's verdict is ignored.
            if (copy != null && LibrarySaveLocation != copy.LibrarySaveLocation)
            {
                LibrarySaveLocation = copy.LibrarySaveLocation;

                // Force the consumer of this settings object to perform all necessary calculations and actions that verify the original local path is still valid and in memory and such.
                RequestValidation?.Invoke(LibrarySaveLocation, (b) => { });
            }

            base.RevertChanges();
        }

        public void InitializeLibraryFile()
        {
            // An existing file is left as it is; otherwise an empty file is created and closed at
            // once.
            var filePath = Path.Combine(Path.GetDirectoryName(IxleRexSettings.SettingsFilePath), _defaultLibraryFileName);
            if (!File.Exists(filePath))
            {
                using (var fileStream = new FileStream(filePath, FileMode.Create))
                {
                    fileStream.Close();
                }
            }

            LibrarySaveLocation = filePath;
        }

        public bool ValidateFile(string filePath)
        {
            // The result starts as true, so with no subscribers every path counts as valid. With
            // several handlers, the last verdict passed to the callback wins.
            bool result = true;
            RequestValidation?.Invoke(filePath, (b) => { result = b; });
            return result;
        }
    }
}
