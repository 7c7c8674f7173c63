/*
 * Keeps a left-to-right chain of item groups in ItemGroups, in which each added group shows the
 * children of the open folder in the group to its left. LoadMainGroup resets the chain to one root
 * group; LoadChildren, RemoveGroupsAfter and ClearLastItem extend it or trim it from the right.
 * The setters of SelectedMainGroup and SelectedListItem start async loads without awaiting them,
 * and those loads set and notify the backing fields themselves. Commands take an item, a group or
 * nothing as their parameter and fall back to SelectedListItem. Derived browsers supply the record
 * type, the search, the edit, copy and paste actions, and the submit check.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

/// <summary>
/// The NLCS browser: a row of item groups (columns), each holding the children of the folder
/// opened in the column before it, plus a search over the library. Choosing an item of the
/// browser's own record type makes it the selected item, with its layer for the current status,
/// discipline and aspect.
/// </summary>
public abstract class NlcsBrowserViewModel : ViewModelBase, INlcsBrowserViewModel
{
    protected readonly INlcsService _nlcsService;
    protected readonly ICustomLibraryService _customLibraryService;
    protected readonly IDialogManager _dialogManager;
    protected readonly IViewModelFactory _viewModelFactory;
    protected readonly IMessageHandler _messageHandler;
    protected readonly ILanguageResourceManager _languageResourceManager;
    protected readonly NlcsObjectBrowserType _browserType;

    /// <summary>
    /// Backing field of ItemGroups; the setter moves the change handler from the old collection to
    /// the new one.
    /// </summary>
    private MultiThreadObservableCollection<INlcsItemGroupViewModel> _itemGroups;
    /// <summary>
    /// Starts as an empty list so bindings have a list before Initialize runs.
    /// </summary>
    private List<INlcsItemViewModel> _selectableMainGroups = new();
    private INlcsItemViewModel _selectedMainGroup;
    private INlcsItemViewModel _selectedListItem;
    private ISelectableNlcsItem _selectedItem;
    private INlcsItemViewModel _searchMainGroup;
    private string _searchTerm;
    private IEnumerable<INlcsItemViewModel> _searchResults;
    private bool _isSearching;
    private bool _searchCompleted;

    protected NlcsBrowserViewModel(INlcsService nlcsService, ICustomLibraryService customLibraryService, IDialogManager dialogManager,
        IViewModelFactory viewModelFactory, INlcsSettingsViewModel nlcsSettingsViewModel, NlcsObjectBrowserType browserType,
        IMessageHandler messageHandler, ILanguageResourceManager languageResourceManager)
    {
        _nlcsService = nlcsService;
        _customLibraryService = customLibraryService;
        _dialogManager = dialogManager;
        _viewModelFactory = viewModelFactory;
        NlcsSettingsViewModel = nlcsSettingsViewModel;
        _browserType = browserType;
        _messageHandler = messageHandler;
        _languageResourceManager = languageResourceManager;
        // Assigned through the property so that the change handler is attached.
        ItemGroups = new MultiThreadObservableCollection<INlcsItemGroupViewModel>();

        // The async lambdas make Execute return at the first await, and the rest of the work runs
        // later; each action name is sent as the telemetry event name.
        CommandSearch = new RelayCommand(async _ => await Search(), _ => EnableSearch, "NLCS browser - Zoeken");
        CommandClear = new RelayCommand(_ => ClearSearch(), _ => EnableClearSearch, "NLCS browser - Zoeken wissen");
        // GetItem lets a null parameter fall back to the selected list item, both for CanExecute
        // and for the action.
        CommandCreateChild = new RelayCommand(async x => await RunOnItem(x, CreateChildObject), x => CanAddChild(GetItem(x)), "NLCS browser - Nieuw onderliggend");
        CommandDuplicate = new RelayCommand(async x => await RunOnItem(x, Duplicate), x => GetItem(x)?.CanDuplicate == true, "NLCS browser - Dupliceren");
        CommandView = new RelayCommand(async x => await RunOnItem(x, View), x => GetItem(x) != null, "NLCS browser - Bekijken");
        CommandEdit = new RelayCommand(async x => await RunOnItem(x, Edit), x => GetItem(x) != null, "NLCS browser - Bewerken");
        CommandRemove = new RelayCommand(async x => await Remove(GetItem(x)), x => GetItem(x)?.CanBeRemoved == true, "NLCS browser - Verwijderen");
        CommandCopy = new RelayCommand(async x => await RunOnItem(x, Copy), x => GetItem(x) != null, "NLCS browser - Kopiëren");
        // Cut runs synchronously and is enabled only for custom items.
        CommandCut = new RelayCommand(x => { var item = GetItem(x); if (item != null) Cut(item); }, x => GetItem(x)?.IsCustom == true, "NLCS browser - Knippen");
        // With a group as the parameter, the group's own flag decides. Otherwise, also when an
        // item is passed, the check is whether the selected list item accepts children.
        CommandCreateNew = new RelayCommand(async x => await CreateNew(x), x => (x as INlcsItemGroupViewModel)?.CanAddNewItem ?? CanAddChild(SelectedListItem), "NLCS browser - Nieuw");
        // Same pattern for paste: a group's CanPaste flag, otherwise CanAddNew.
        CommandPaste = new RelayCommand(async x => await PasteInto(x), x => (x as INlcsItemGroupViewModel)?.CanPaste ?? CanAddNew, "NLCS browser - Plakken");
    }

    /// <summary>
    /// Raised both when the ItemGroups collection is replaced and on every change inside it.
    /// </summary>
    public event Action ItemGroupsCollectionChanged;

    public INlcsSettingsViewModel NlcsSettingsViewModel { get; }

    public List<INlcsItemViewModel> SelectableMainGroups
    {
        get => _selectableMainGroups;
        set { _selectableMainGroups = value; NotifyPropertyChanged(); }
    }

    public MultiThreadObservableCollection<INlcsItemGroupViewModel> ItemGroups
    {
        get => _itemGroups;
        set
        {
            // The handler is detached so that a replaced collection no longer raises
            // ItemGroupsCollectionChanged.
            if (_itemGroups != null) _itemGroups.CollectionChanged -= ItemGroups_CollectionChanged;
            _itemGroups = value;
            if (_itemGroups != null) _itemGroups.CollectionChanged += ItemGroups_CollectionChanged;
            NotifyPropertyChanged();
            ItemGroupsCollectionChanged?.Invoke();
        }
    }

    public INlcsItemViewModel SelectedMainGroup
    {
        get => _selectedMainGroup;
        // The task is discarded. LoadMainGroup sets the field and notifies by itself, and its
        // exceptions are not observed here.
        set => _ = LoadMainGroup(value);
    }

    public INlcsItemViewModel SelectedListItem
    {
        get => _selectedListItem;
        // Same pattern as SelectedMainGroup: SelectListItem sets the field and notifies, and the
        // load runs without being awaited.
        set => _ = SelectListItem(value);
    }

    public ISelectableNlcsItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            // The browser owns the selected item. A replaced item is disposed, also when null is
            // assigned; reassigning the same instance keeps it.
            if (_selectedItem != null && _selectedItem != value) _selectedItem.Dispose();
            _selectedItem = value;
            NotifyPropertiesChanged(nameof(SelectedItem), nameof(CanSubmit), nameof(PreviewImage), nameof(InsertDisplayName));
        }
    }

    public bool CanSubmit => CheckOk();
    public string PreviewImage => SelectedItem?.PreviewImageFile;
    public string InsertDisplayName => SelectedItem?.DisplayName;

    public INlcsItemViewModel SearchMainGroup
    {
        get => _searchMainGroup;
        set { _searchMainGroup = value; NotifyPropertyChanged(); }
    }

    public string SearchTerm
    {
        get => _searchTerm;
        set { _searchTerm = value; NotifyPropertiesChanged(nameof(SearchTerm), nameof(EnableSearch), nameof(EnableClearSearch)); }
    }

    public IEnumerable<INlcsItemViewModel> SearchResults
    {
        get => _searchResults;
        set { _searchResults = value; NotifyPropertiesChanged(nameof(SearchResults), nameof(HasNoSearchResults), nameof(EnableClearSearch)); }
    }

    public bool IsSearching
    {
        get => _isSearching;
        set { _isSearching = value; NotifyPropertiesChanged(nameof(IsSearching), nameof(EnableSearch), nameof(EnableClearSearch)); }
    }

    public bool SearchCompleted
    {
        get => _searchCompleted;
        private set { _searchCompleted = value; NotifyPropertiesChanged(nameof(SearchCompleted), nameof(HasNoSearchResults)); }
    }

    /// <summary>
    /// Search needs a non-blank term and is blocked while a search is running.
    /// </summary>
    public bool EnableSearch => !IsSearching && !string.IsNullOrWhiteSpace(SearchTerm);
    /// <summary>
    /// Clearing stays possible while results are shown, even after the term was emptied.
    /// </summary>
    public bool EnableClearSearch => !IsSearching && (SearchResults != null || !string.IsNullOrEmpty(SearchTerm));
    /// <summary>
    /// True only after a finished search; before any search, or after clearing, it stays false.
    /// </summary>
    public bool HasNoSearchResults => SearchCompleted && !(SearchResults?.Any() ?? false);

    public ICommand CommandSearch { get; set; }
    public ICommand CommandClear { get; set; }
    public ICommand CommandCreateChild { get; set; }
    public ICommand CommandDuplicate { get; set; }
    public ICommand CommandView { get; set; }
    public ICommand CommandEdit { get; set; }
    public ICommand CommandRemove { get; set; }
    public ICommand CommandCopy { get; set; }
    public ICommand CommandCreateNew { get; set; }
    public ICommand CommandCut { get; set; }
    public ICommand CommandPaste { get; set; }

    /// <summary>
    /// True when the selected item can take what was copied or cut.
    /// </summary>
    public abstract bool CanAddNew { get; }

    protected abstract NlcsRecordType Type { get; }

    /// <summary>
    /// May return null; Search treats null as no results.
    /// </summary>
    protected abstract Task<IEnumerable<INlcsRecord>> GetSearchResults(string mainGroup, string searchTerm);
    protected abstract bool CheckOk();
    protected abstract Task CreateChildObject(INlcsItemViewModel parent);
    protected abstract Task Duplicate(INlcsItemViewModel original);
    protected abstract Task Edit(INlcsItemViewModel item);
    protected abstract Task View(INlcsItemViewModel item);
    protected abstract Task Copy(INlcsItemViewModel item);
    protected abstract void Cut(INlcsItemViewModel item);
    protected abstract Task Paste(INlcsItemGroupViewModel newGroup);

    /// <summary>
    /// Loads the main groups that hold the browser's type and opens the first one.
    /// </summary>
    protected async Task Initialize()
    {
        // Each of the three flags is true only for the matching browser type.
        var mainGroups = await _nlcsService.GetMainGroups(_browserType == NlcsObjectBrowserType.Layer,
            _browserType == NlcsObjectBrowserType.Symbol, _browserType == NlcsObjectBrowserType.Hatching);
        // Each entry of the result becomes one item from its key and value. A null result gives an
        // empty list, so no group is loaded.
        SelectableMainGroups = mainGroups?.Select(x => (INlcsItemViewModel)new NlcsItemViewModel(x.Key, x.Value)).ToList()
            ?? new List<INlcsItemViewModel>();
        // The search scope starts at the first main group and is chosen apart from the browsed
        // main group after that.
        SearchMainGroup = SelectableMainGroups.FirstOrDefault();
        await LoadMainGroup(SelectableMainGroups.FirstOrDefault());
    }

    /// <summary>
    /// Refreshes the group that holds the item; with isParent the item's folder is shown open.
    /// </summary>
    protected async Task ReloadGroup(INlcsItemViewModel item, bool isParent)
    {
        // An item that is in no group leaves everything unchanged.
        var group = ItemGroups.FirstOrDefault(x => x.ContainsItem(item));
        if (group != null)
        {
            // With isParent, the item itself stays open. Otherwise the folder that was open before
            // the refresh stays open, or none if no folder was open.
            var openFolderId = isParent ? item.Id : group.Items.FirstOrDefault(x => x.IsOpenFolder)?.Id;
            await group.Refresh(openFolderId);
        }
    }

    /// <summary>
    /// Opens the item's folder: the groups right of its group are replaced by one holding its
    /// children.
    /// </summary>
    protected async Task LoadChildren(INlcsItemViewModel item)
    {
        // An item that is in no shown group opens nothing.
        var index = IndexOfGroupWith(item);
        if (index < 0)
        {
            return;
        }

        var group = ItemGroups[index];
        // The groups to the right are dropped first, then every folder in this group is closed and
        // only the chosen one is marked open, so one open folder per group matches the one group
        // to its right.
        RemoveGroupsAfter(index);
        group.CloseFolders();
        // First throws when IsSameItem matches no item of the group that ContainsItem found.
        var current = group.Items.First(x => NlcsItemGroupViewModel.IsSameItem(x, item));
        current.ToggleOpen(true);

        // Child groups are created with the last flag false; the root group in LoadMainGroup uses
        // true.
        ItemGroups.Add(await _viewModelFactory.CreateNlcsItemGroupViewModel(_customLibraryService, _nlcsService, current, _browserType, false));
    }

    /// <summary>
    /// After its last child left, a folder is shown closed and its empty group is dropped.
    /// </summary>
    protected async Task ClearLastItem(int parentId)
    {
        // Scans from the left for the first group holding an item with this id; the id alone is
        // compared, not the full IsSameItem check.
        for (var i = 0; i < ItemGroups.Count; i++)
        {
            var parent = ItemGroups[i].Items.FirstOrDefault(x => x.Id == parentId);
            if (parent == null)
            {
                continue;
            }

            // Only a group directly to the right whose parent is this folder counts as the
            // folder's child group.
            var childGroup = i + 1 < ItemGroups.Count ? ItemGroups[i + 1] : null;
            if (childGroup?.Parent != null && NlcsItemGroupViewModel.IsSameItem(childGroup.Parent, parent))
            {
                await childGroup.Refresh();
                // If the group is still empty after the refresh, it and every group to its right
                // are removed, and all folder flags are cleared so the parent shows as a plain
                // item.
                if (!childGroup.HasData)
                {
                    RemoveGroupsAfter(i);
                    parent.HasChildren = false;
                    parent.IsOpenFolder = false;
                    parent.IsClosedFolder = false;
                }
            }

            // Returns after the first group holding that id, even when that folder had no child
            // group shown.
            return;
        }
    }

    protected void ShowError_CutOrCopyItemNotFound()
    {
        // The message key is passed to the message handler, shown with only an OK option.
        _messageHandler.ShowMessage(MessageOption.GenerateOkOption(), "Nlcs_CutOrCopy_ItemNotFound");
    }

    protected void ShowError_NoItemToPaste()
    {
        _messageHandler.ShowMessage(MessageOption.GenerateOkOption(), "Nlcs_Paste_NoItem");
    }

    private void ItemGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ItemGroupsCollectionChanged?.Invoke();
    }

    private async Task LoadMainGroup(INlcsItemViewModel mainGroup)
    {
        // The fields are set directly, because the public setters would start another load.
        _selectedMainGroup = mainGroup;
        NotifyPropertyChanged(nameof(SelectedMainGroup));
        _selectedListItem = null;
        NotifyPropertyChanged(nameof(SelectedListItem));
        // Set through the property so that the previous selected item is disposed.
        SelectedItem = null;
        // All groups are cleared before the await, so the old columns are gone while the new root
        // group loads.
        ItemGroups.Clear();
        if (mainGroup != null)
        {
            // A null main group leaves the browser with no groups.
            ItemGroups.Add(await _viewModelFactory.CreateNlcsItemGroupViewModel(_customLibraryService, _nlcsService, mainGroup, _browserType, true));
        }
    }

    /// <summary>
    /// A folder in a group opens its children; an item of the browser's type (also from the search
    /// results) becomes the selected item.
    /// </summary>
    private async Task SelectListItem(INlcsItemViewModel item)
    {
        // The field is set before any await, so CanAddNew and the commands already see the new
        // selection while the load runs.
        _selectedListItem = item;
        NotifyPropertiesChanged(nameof(SelectedListItem), nameof(CanAddNew));
        if (item == null)
        {
            return;
        }

        // Search results are not in any group, so they get index -1, skip the folder handling and
        // can still be selected.
        var index = IndexOfGroupWith(item);
        if (index >= 0)
        {
            // A folder opens its children; an item without children trims the groups to its right
            // and closes the folders of its own group.
            if (item.HasChildren)
            {
                await LoadChildren(item);
            }
            else
            {
                RemoveGroupsAfter(index);
                ItemGroups[index].CloseFolders();
            }
        }

        // Only items of the browser's own record type produce a selected item; any other item
        // clears it and so disposes the previous one.
        SelectedItem = item.Type == Type ? await CreateSelectableItem(item) : null;
    }

    protected virtual async Task<ISelectableNlcsItem> CreateSelectableItem(INlcsItemViewModel item)
    {
        var layer = await GetItemLayer(item.Id, item.MainGroupKey, item.IsCustom);
        // Without a layer the item is not selectable and null is returned.
        return layer == null ? null : _viewModelFactory.CreateSelectableNlcsItem(item.Id, layer, item.MainGroupKey, _browserType, item.IsCustom, false);
    }

    /// <summary>
    /// The layer of a standard or custom object for the current status, discipline and aspect.
    /// </summary>
    protected async Task<ILayerProperties> GetItemLayer(int id, string mainGroup, bool isCustom)
    {
        // The element code starts with S for symbols, A for hatchings and G for any other browser
        // type. The Profile aspect appends D and the Hidden aspect appends N, so a hatching in the
        // Profile aspect gives "AD".
        var element = _browserType == NlcsObjectBrowserType.Symbol ? "S" : _browserType == NlcsObjectBrowserType.Hatching ? "A" : "G";
        if (NlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Profile)
        {
            element += "D";
        }
        else if (NlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Hidden)
        {
            element += "N";
        }

        // The status and the discipline are passed as their enum names.
        var status = NlcsSettingsViewModel.StatusLastSelected.ToString();
        var discipline = NlcsSettingsViewModel.DisciplineLastSelected.ToString();
        if (isCustom)
        {
            // A custom id that is missing from the library gives no layer.
            var custom = _customLibraryService.GetById(id);
            return custom == null ? null : await _nlcsService.CreateCustomLayer(custom, mainGroup, status, discipline, element);
        }

        return await _nlcsService.GetLayer(mainGroup, id, status, discipline, element);
    }

    /// <summary>
    /// By default, removal deletes the custom library entry with the item's id.
    /// </summary>
    protected virtual void RemoveFromLibrary(INlcsItemViewModel item) => _customLibraryService.Remove(item.Id);

    private async Task Search()
    {
        // While IsSearching is true, both the search command and the clear command are disabled.
        IsSearching = true;
        SearchCompleted = false;
        try
        {
            var records = await GetSearchResults(SearchMainGroup?.MainGroupKey, SearchTerm) ?? Enumerable.Empty<INlcsRecord>();
            var results = new List<INlcsItemViewModel>();
            // The records are converted one at a time, each awaited in turn.
            foreach (var record in records)
            {
                results.Add(await NlcsItemGroupViewModel.CreateItem(_nlcsService, _customLibraryService, record, _browserType));
            }

            // Results are replaced only when the whole search succeeds. After an exception the old
            // results stay, and the finally block still marks the search completed.
            SearchResults = results;
        }
        finally
        {
            IsSearching = false;
            SearchCompleted = true;
        }
    }

    private void ClearSearch()
    {
        // Clearing resets SearchCompleted as well, so no "no results" state remains.
        SearchTerm = null;
        SearchResults = null;
        SearchCompleted = false;
    }

    private async Task Remove(INlcsItemViewModel item)
    {
        // The CanExecute condition is checked again here, because Execute can be called without
        // it.
        if (item == null || !item.CanBeRemoved)
        {
            return;
        }

        // The group index is looked up before the library changes.
        var index = IndexOfGroupWith(item);
        RemoveFromLibrary(item);
        if (index >= 0)
        {
            var group = ItemGroups[index];
            // The groups to the right are dropped, since they may show the removed item's
            // children.
            RemoveGroupsAfter(index);
            await group.Refresh();
            if (group.Parent != null)
            {
                // If the group is now empty, ClearLastItem closes its parent folder and drops the
                // empty group.
                await ClearLastItem(group.Parent.Id);
            }
        }

        // The selection is cleared when the removed item was the selected one, which also disposes
        // the selected item.
        if (SelectedListItem != null && NlcsItemGroupViewModel.IsSameItem(SelectedListItem, item))
        {
            SelectedListItem = null;
            SelectedItem = null;
        }
    }

    private async Task CreateNew(object parameter)
    {
        var group = await GetTargetGroup(parameter);
        // A group without a parent creates nothing.
        if (group?.Parent != null)
        {
            await CreateChildObject(group.Parent);
        }
    }

    /// <summary>
    /// Pastes into the given group, or else under the selected item; a folder that was not open
    /// is opened to show what was pasted.
    /// </summary>
    private async Task PasteInto(object parameter)
    {
        var group = await GetTargetGroup(parameter);
        if (group == null)
        {
            return;
        }

        await Paste(group);
        // When the target group was built fresh by GetTargetGroup and its parent is shown, the
        // parent's group is refreshed with the parent kept open, and then its children are loaded
        // as a new column.
        if (!ItemGroups.Contains(group) && IndexOfGroupWith(group.Parent) >= 0)
        {
            await ReloadGroup(group.Parent, true);
            await LoadChildren(group.Parent);
        }
    }

    private async Task<INlcsItemGroupViewModel> GetTargetGroup(object parameter)
    {
        // A group passed as the parameter is used as it is.
        if (parameter is INlcsItemGroupViewModel group)
        {
            return group;
        }

        var item = GetItem(parameter);
        if (item == null)
        {
            return null;
        }

        // The item's child group is reused when it is shown; otherwise a new group is built that
        // is not added to ItemGroups.
        return ItemGroups.FirstOrDefault(x => x.Parent != null && NlcsItemGroupViewModel.IsSameItem(x.Parent, item))
            ?? await _viewModelFactory.CreateNlcsItemGroupViewModel(_customLibraryService, _nlcsService, item, _browserType, false);
    }

    /// <summary>
    /// The browser type picks which Can flag of the item counts; the layer browser and any other
    /// type use CanAddLayer.
    /// </summary>
    private bool CanAddChild(INlcsItemViewModel item) => item != null && _browserType switch
    {
        NlcsObjectBrowserType.Symbol => item.CanAddSymbol,
        NlcsObjectBrowserType.Hatching => item.CanAddHatching,
        _ => item.CanAddLayer,
    };

    /// <summary>
    /// Any parameter that is not an item, including a group or null, falls back to the selected
    /// list item.
    /// </summary>
    private INlcsItemViewModel GetItem(object parameter) => parameter as INlcsItemViewModel ?? SelectedListItem;

    private async Task RunOnItem(object parameter, Func<INlcsItemViewModel, Task> action)
    {
        var item = GetItem(parameter);
        if (item != null)
        {
            await action(item);
        }
    }

    private int IndexOfGroupWith(INlcsItemViewModel item)
    {
        for (var i = 0; i < ItemGroups.Count; i++)
        {
            if (ItemGroups[i].ContainsItem(item))
            {
                return i;
            }
        }

        return -1;
    }

    private void RemoveGroupsAfter(int index)
    {
        // Keeps groups 0 to index. With four groups and index 1, group 3 and then group 2 are
        // removed, always from the end.
        while (ItemGroups.Count > index + 1)
        {
            ItemGroups.RemoveAt(ItemGroups.Count - 1);
        }
    }
}
