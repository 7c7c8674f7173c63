/*
 * Lets a settings view change where the library JSON file is stored. The edit command reopens a
 * file browser, starting in the current file's folder, until the user cancels or picks a file that
 * LibrarySettings.ValidateFile accepts; only then is the location written. The reset command
 * reinitializes the library file through LibrarySettings and re-validates the location it ends up
 * with.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.IO;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Settings;

public class LibrarySettingsViewModel : ViewModelBase, ILibrarySettingsViewModel
{
	private readonly IDialogManager _dialogManager;
	private readonly ILanguageResourceManager _languageResourceManager;

	public ICommand CommandEditSaveFolder { get; set; }
	public ICommand CommandResetFileToDefault { get; set; }
	public LibrarySettings LibrarySettings { get; }

	public string LibrarySaveLocation 
	{ 
		get => LibrarySettings.LibrarySaveLocation; 
		set { LibrarySettings.LibrarySaveLocation = value; NotifyPropertiesChanged(nameof(LibrarySaveLocation)); } 
	}

	public LibrarySettingsViewModel(IDialogManager dialogManager, ILanguageResourceManager languageResourceManager, LibrarySettings librarySettings)
	{
		_dialogManager = dialogManager;
		_languageResourceManager = languageResourceManager;
		LibrarySettings = librarySettings;

		CommandEditSaveFolder = new RelayCommand(_ => UpdateLibraryFile(), actionName: "Settings - Eigen biblioteek - Bestandslocatie");
		CommandResetFileToDefault = new RelayCommand(_ => ResetLibraryToDefault(), actionName: "");
	}

	private void ResetLibraryToDefault()
	{
		LibrarySettings.InitializeLibraryFile();
		// The validation result is not checked here; the notification after it makes the view read
		// the location again.
		LibrarySettings.ValidateFile(LibrarySaveLocation);
		NotifyPropertiesChanged(nameof(LibrarySaveLocation));
	}

	private void UpdateLibraryFile()
	{
		string filePath;
		// The loop ends on an empty path, as after a cancel, or on a valid file; an invalid pick
		// reopens the browser.
		do
		{
			filePath = _dialogManager.OpenFileBrowser(_languageResourceManager.GetTranslatedTextValue("Settings", "Library", "EditSaveFolder", "Title"), Path.GetDirectoryName(LibrarySettings.LibrarySaveLocation), "Json File|*.json");
		} while (!string.IsNullOrEmpty(filePath) && !LibrarySettings.ValidateFile(filePath));

		if (!string.IsNullOrEmpty(filePath))
		{
			LibrarySaveLocation = filePath;
		}
	}

}
