/*
 * Base contract for closable view models. It offers close, save-and-close (sync and async) and
 * hyperlink commands, plus property-change and close-request events.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
	public interface IViewModelBase
	{
		ICommand CommandClose { get; set; }
		ICommand CommandOpenHyperlink { get; set; }
		ICommand CommandSaveAndClose { get; set; }
		ICommand CommandSaveAndCloseAsync { get; set; }
		event ViewModelBase.CloseWindow RequestCloseWindow;
		event PropertyChangedEventHandler? PropertyChanged;
		/// <summary>
		/// Receives the dialog result, which may be null, before the window closes.
		/// </summary>
		void BeforeClose(bool? dialogResult);
		void Close();
		void SaveAndClose();
	}
}
