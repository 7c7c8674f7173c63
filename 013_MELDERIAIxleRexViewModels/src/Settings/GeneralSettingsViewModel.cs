/*
 * Wraps a GeneralSettings instance so views can bind to it through the view-model base class; it
 * holds no other state.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Settings
{
    public class GeneralSettingsViewModel : ViewModelBase, IGeneralSettingsViewModel
    {
        public GeneralSettingsViewModel(GeneralSettings generalSettings)
        {
            GeneralSettings = generalSettings;
        }

        public GeneralSettings GeneralSettings { get; }
    }
}
