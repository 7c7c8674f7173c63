/*
 * Contract for the settings window: one nested view model per settings page and the SelectedTab
 * string.
 */
namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ISettingsViewModel : IViewModelBase
  {
    IGeneralSettingsViewModel GeneralSettingsViewModel { get; }
    IKlicSettingsViewModel KlicSettingsViewModel { get; }
    ILibrarySettingsViewModel LibrarySettingsViewModel { get; }
    INlcsSettingsViewModel NlcsSettingsViewModel { get; }
    IPdokSettingsViewModel PdokSettingsViewModel { get; }
    ITableSettingsViewModel TableSettingsViewModel { get; }
    /// <summary>
    /// Tab chosen by name as a string, so the values must match the tab names the view uses.
    /// </summary>
    string SelectedTab { get; set; }

		IBuildings3DSettingsViewModel Buildings3DSettingsViewModel { get; }
	}
}
