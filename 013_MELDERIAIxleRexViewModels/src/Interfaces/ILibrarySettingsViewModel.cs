/*
 * Contract for the library settings page. It wraps LibrarySettings and exposes a settable save
 * location, a command to pick the save folder and one to reset it to the default.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Settings;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ILibrarySettingsViewModel
  {
    LibrarySettings LibrarySettings { get; }
    string LibrarySaveLocation { get; set; }
    ICommand CommandEditSaveFolder { get; set; }
    ICommand CommandResetFileToDefault { get; set; }
 }
}
