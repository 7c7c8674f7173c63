/*
 * Merges the language resource dictionary for the configured culture into a control's resources
 * and lays the control out again; any failure is logged and not rethrown.
 */
using System;
using System.Windows.Controls;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Settings;

namespace MELDERIA.IxleRex.UI.Extensions
{
    public static class ControlExtensions
    {
        public static void UpdateLanguage(this ContentControl control)
        {
            try
            {
                // Each call appends one more dictionary, and in WPF the merged dictionary added
                // last wins a key lookup.
                control.Resources.MergedDictionaries.Add(Resource.GetLanguageResource(IxleRexSettings.LoadedSettings.GeneralSettings.Language.CultureInfoName));
                control.UpdateLayout();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, $"Unexpected error while trying to update language resources: {exception}.");
            }
        }
    }
}
