/*
 * Adds and removes folders in AutoCAD's support file search path through late-bound calls on the
 * application's Preferences.Files.SupportPath. The path is read once at construction and split on
 * ';'. Each change rewrites the whole path from the cached list, so edits made elsewhere after
 * construction are overwritten.
 */
using Autodesk.AutoCAD.ApplicationServices;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public class SupportFolderHelper : ISupportFolderHelper
    {
        private readonly List<string> _folders;
        public SupportFolderHelper()
        {
            _folders = GetSupportFolders().ToList();
        }

        public void AddFolder(string folder)
        {
            // Matching uses exact, case-sensitive string equality, so a folder that differs only
            // in case or by a trailing backslash is added again.
            if (!_folders.Contains(folder))
            {
                _folders.Add(folder);
                SetSupportFolders();
                Logger.LogAction(LogLevel.LogInformation, $"Successfully added support folder {folder} to AutoCAD.");
            }
        }

        public void RemoveFolder(string folder)
        {
            if (_folders.Contains(folder))
            {
                // Remove takes out only the first occurrence when the path lists the folder more
                // than once.
                _folders.Remove(folder);
                SetSupportFolders();
                Logger.LogAction(LogLevel.LogInformation, $"Successfully removed support folder {folder} from AutoCAD.");
            }
        }

        private IEnumerable<string> GetSupportFolders()
        {
            var acadApp = Application.AcadApplication;
            var preferences = acadApp.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acadApp, null);
            var files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
            // Empty entries, such as the one a trailing ';' produces, are kept and written back.
            return ((string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null)).Split(';');
        }

        private void SetSupportFolders()
        {
            var acadApp = Application.AcadApplication;
            var preferences = acadApp.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acadApp, null);
            var files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
            files.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, null, files, new object[] { string.Join(";", _folders) });
        }
    }
}
