using MELDERIA.IxleRex.Core.Settings;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Gives the settings page access to the general settings object.
    /// </summary>
    public interface IGeneralSettingsViewModel
    {
        /// <summary>
        /// The general application settings.
        /// </summary>
        GeneralSettings GeneralSettings { get; }
    }
}
