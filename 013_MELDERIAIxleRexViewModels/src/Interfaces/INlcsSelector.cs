/*
 * Contract for one NLCS picker, such as the layer, symbol or hatching selector. It holds the
 * current Selection together with Favourites and RecentlyUsed collections. It also has activate,
 * browse and pick commands and dropdown and search state.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsSelector
  {
    ICommand CommandActivate { get; set; }
    ICommand CommandBrowse { get; set; }
    ICommand CommandPick { get; set; }
    ISelectableNlcsItem? Selection { get; set; }
    ObservableCollection<INlcsItem> Favourites { get; }
    ObservableCollection<INlcsItem> RecentlyUsed { get; }
    bool CanPick { get; set; }
    /// <summary>
    /// Settable switch for whether choosing an item also triggers activation.
    /// </summary>
    bool ActivateOnSelection { get; set; }
    bool IsDropdownOpen { get; set; }
    bool HasItems { get; }
    bool ShowMakeAChoice { get; }
    string SearchTerm { get; set; }

    /// <summary>
    /// Raised with a string and a flag; the contract does not name what they mean.
    /// </summary>
    event Action<string, bool> PickToggled;

    /// <summary>
    /// Async refresh of the selection's layer data; callers should await it.
    /// </summary>
    Task RefreshSelectionLayer();
  }
}
