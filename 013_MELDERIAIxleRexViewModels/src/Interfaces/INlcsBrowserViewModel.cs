/*
 * Contract for the NLCS library browser. The user picks a main group, ItemGroups fills with folder
 * levels, and choosing a list item sets SelectedItem. SelectedItem drives PreviewImage,
 * InsertDisplayName and CanSubmit. A separate search path uses SearchMainGroup and SearchTerm,
 * runs CommandSearch and fills SearchResults. Further commands create, duplicate, view, edit,
 * remove, copy, cut and paste items.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsBrowserViewModel : IViewModelBase
  {
    /// <summary>
    /// Parameterless event; subscribers must re-read ItemGroups themselves, because the event
    /// carries no change data.
    /// </summary>
    event Action ItemGroupsCollectionChanged;

    INlcsSettingsViewModel NlcsSettingsViewModel { get; }
    List<INlcsItemViewModel> SelectableMainGroups { get; set; }
    /// <summary>
    /// Thread-aware collection of group view models, one per folder level shown.
    /// </summary>
    MultiThreadObservableCollection<INlcsItemGroupViewModel> ItemGroups { get; set; }

    INlcsItemViewModel SelectedMainGroup { get; set; }
    INlcsItemViewModel SelectedListItem { get; set; }
    /// <summary>
    /// Nullable, because nothing may be chosen yet.
    /// </summary>
    ISelectableNlcsItem? SelectedItem { get; set; }
    bool CanSubmit { get; }
    string? PreviewImage { get; }
    string? InsertDisplayName { get; }
    INlcsItemViewModel SearchMainGroup { get; set; }
    string? SearchTerm { get; set; }
    IEnumerable<INlcsItemViewModel> SearchResults { get; set; }
    ICommand CommandSearch { get; set; }
    ICommand CommandClear { get; set; }
    /// <summary>
    /// EnableSearch, EnableClearSearch, SearchCompleted and HasNoSearchResults are read-only, so
    /// implementers derive them from search state.
    /// </summary>
    bool EnableSearch { get; }
    bool EnableClearSearch { get; }
    bool SearchCompleted { get; }
    bool IsSearching { get; set; }
    ICommand CommandCreateChild { get; set; }
    ICommand CommandDuplicate { get; set; }
    ICommand CommandView { get; set; }
    ICommand CommandEdit { get; set; }
    ICommand CommandRemove { get; set; }
    ICommand CommandCopy { get; set; }
    ICommand CommandCreateNew { get; set; }
    ICommand CommandCut { get; set; }
    ICommand CommandPaste { get; set; }
    bool HasNoSearchResults { get; }
  }
}
