/*
 * Hosts the settings dialog and groups the general, KLIC, library, NLCS, PDOK, table and 3D
 * building view models over one shared IxleRexSettings instance. Construction opens that instance
 * for editing, and closing without a true dialog result reverts it. SaveAndClose first stores the
 * PDOK overrides and the KLIC mapping changes, then saves the settings and, on success, publishes
 * them as the loaded settings.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Settings;

public class SettingsViewModel : ViewModelBase, ISettingsViewModel
{
	private readonly IxleRexSettings _settings;
	private readonly IMessageHandler _errorHandler;

	public IGeneralSettingsViewModel GeneralSettingsViewModel { get; }
    public IKlicSettingsViewModel KlicSettingsViewModel { get; }
	public ILibrarySettingsViewModel LibrarySettingsViewModel { get; }
	public INlcsSettingsViewModel NlcsSettingsViewModel { get; }
	public IPdokSettingsViewModel PdokSettingsViewModel { get; }
	public IBuildings3DSettingsViewModel Buildings3DSettingsViewModel { get; }
	public ITableSettingsViewModel TableSettingsViewModel { get; }

	/// <summary>
	/// Stored on the general settings without a change notification.
	/// </summary>
	public string SelectedTab
	{
		get => _settings.GeneralSettings.LastSelectedSettingsTab;
		set { _settings.GeneralSettings.LastSelectedSettingsTab = value; }
	}

	public SettingsViewModel(
		IxleRexSettings settings, 
		IGeneralSettingsViewModel generalSettingsViewModel, 
        IKlicSettingsViewModel klicSettingsViewModel,
        ILibrarySettingsViewModel librarySettingsViewModel,
		INlcsSettingsViewModel nlcsSettingsViewModel, 
		IPdokSettingsViewModel pdokSettingsViewModel, 
		ITableSettingsViewModel tableSettingsViewModel,
		IBuildings3DSettingsViewModel buildings3DSettingsViewModel,
        IMessageHandler errorHandler)
	{
		_settings = settings;
		// Opens the edit session that BeforeClose can later revert.
		_settings.OpenEdit();

		GeneralSettingsViewModel = generalSettingsViewModel;
		KlicSettingsViewModel = klicSettingsViewModel;
		LibrarySettingsViewModel = librarySettingsViewModel;
		NlcsSettingsViewModel = nlcsSettingsViewModel;
		PdokSettingsViewModel = pdokSettingsViewModel;
		TableSettingsViewModel = tableSettingsViewModel;
		Buildings3DSettingsViewModel = buildings3DSettingsViewModel;

		_errorHandler = errorHandler;
	}

    public override void BeforeClose(bool? dialogResult)
    {
        // Both false and null, for example a dialog closed without a result, lead to
        // RevertChanges.
        if (dialogResult != true)
        {
            _settings.RevertChanges();
        }
    }

    public override void SaveAndClose()
    {
        PdokSettingsViewModel.PdokMappingsViewModel.SaveOverrides();
        KlicSettingsViewModel.MappingsViewModel.SaveChanges();
        // A failed save leaves LoadedSettings untouched and shows a save-failed message;
        // base.SaveAndClose runs in both cases.
        if (_settings.Save())
		{
			IxleRexSettings.LoadedSettings = _settings;
		}
		else
		{
			_errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), nameof(Language.LanguageEnums.Settings_SaveFailed));
		}
		base.SaveAndClose();
	}
}
