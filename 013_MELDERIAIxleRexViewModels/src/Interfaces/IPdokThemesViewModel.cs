/*
 * Contract for a window listing PDOK themes, each wrapped in a SelectableItem.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Common;


namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IPdokThemesViewModel : IViewModelBase
  {
    List<SelectableItem<IPdokTheme>> Themes { get; }
  }
}
