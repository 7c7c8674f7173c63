using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Prompt shown before BGT overrides are reset; ResetAll and ResetCurrent report the choice
    /// after the dialog closes.
    /// </summary>
    public interface IBgtResetOverridesPromptViewModel : IViewModelBase
    {
        /// <summary>
        /// Processes a reset of present overrides.
        /// </summary>
        ICommand CommandResetAll { get; }

        /// <summary>
        /// Processes a reset of present overrides for the selected fysical BGT present object.
        /// </summary>
        ICommand CommandResetCurrent { get; }

        /// <summary>
        /// True, if the user opted for resetting all overridden values.
        /// </summary>
        bool ResetAll { get; }

        /// <summary>
        /// True, if the user opted for resetting current category only.
        /// </summary>
        bool ResetCurrent { get; }

        /// <summary>
        /// Display value for the current reset option.
        /// </summary>
        string ResetCurrentDisplay { get; }

        /// <summary>
        /// Contains the translated details text.
        /// </summary>
        string DetailText { get; }
    }
}
