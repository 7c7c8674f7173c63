/*
 * Contract for a message dialog. It shows a title, message text and a set of IMessageOption
 * choices. CommandSubmit fixes ChosenOption, and RequestCloseWindow asks the view to close.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IMessageHandlerViewModel
  {
    event ViewModelBase.CloseWindow RequestCloseWindow;

    string Title { get; }
    string Message { get; }
    IEnumerable<IMessageOption> Options { get; }
    ICommand CommandSubmit { get; set; }
    IMessageOption ChosenOption { get; }
  }
}
