/*
 * Backs a view model for choosing an NLCS layer entry (symbol, hatching or other browser type) and
 * keeping its recently used and favourite lists. A choice can come from the browser dialog, from
 * the dropdown lists, or from picking in the drawing in a subclass. Every choice goes through
 * Select, which sets Selection and makes its layer current, and through UpdateHistory, which
 * reorders the recent list. Changes to either list call the subclass's UpdateSettings to write
 * them back to the settings. Changes to status, discipline or aspect in the settings view model
 * rebuild the selected layer and record it in history.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Settings.Models;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Nlcs.Selectors;

public abstract class NlcsSelectorBase : ViewModelBase, IViewModelBase, INlcsSelector
{
    protected readonly IDocumentManager _documentManager;
    protected readonly ISelectionHandler _selectionHandler;
    protected readonly IViewModelFactory _viewModelFactory;
    protected readonly INlcsService _nlcsService;
    protected readonly ILanguageResourceManager _languageResourceManager;
    protected readonly NlcsSettings _nlcsSettings;
    /// <summary>
    /// Backing lists for the Favourites and RecentlyUsed properties. Subclasses read them when
    /// saving settings.
    /// </summary>
    protected readonly MultiThreadObservableCollection<INlcsItem> _favourites;
    protected readonly MultiThreadObservableCollection<INlcsItem> _recentlyUsed;

    private const string _commandName_Browse = "NLCS - Doorzoeken";
    private const string _commandName_Activate = "NLCS - Activeren";
    private const string _commandName_Pick = "NLCS - Pipet";
    /// <summary>
    /// Upper bound on the recent list. UpdateHistory trims it back to this length after each
    /// insert.
    /// </summary>
    private const int _historyCount = 20;

    private readonly IDialogManager _dialogManager;
    private readonly ICustomLibraryService _customLibraryService;
    private readonly INlcsSettingsViewModel _nlcsSettingsViewModel;
    /// <summary>
    /// Browser type for this selector. It picks the layer element prefix, the custom library lookup
    /// in HasBeenRemoved, and the telemetry "Type" value.
    /// </summary>
    private readonly NlcsObjectBrowserType _type;

    private ISelectableNlcsItem? _selection;
    private bool _canPick;
    private bool _isDropdownOpen;
    private string _searchTerm;

    protected abstract bool CanActivate { get; }

    public event Action<string, bool>? PickToggled;

    #region Constructors

    public NlcsSelectorBase(
        IDocumentManager documentManager,
        IDialogManager dialogManager,
        ILanguageResourceManager languageResourceManager,
        ISelectionHandler selectionHandler,
        IViewModelFactory viewModelFactory,
        INlcsService nlcsService,
        ICustomLibraryService customLibraryService,
        INlcsSettingsViewModel nlcsSettingsViewModel,
        NlcsSettings nlcsSettings,
        IEnumerable<INlcsItem> recentlyUsed,
        IEnumerable<INlcsItem> favourites,
        INlcsItem selection,
        NlcsObjectBrowserType type)
    {
        this._documentManager = documentManager;
        this._dialogManager = dialogManager;
        this._languageResourceManager = languageResourceManager;
        this._selectionHandler = selectionHandler;
        this._viewModelFactory = viewModelFactory;
        this._nlcsService = nlcsService;
        this._customLibraryService = customLibraryService;
        this._nlcsSettingsViewModel = nlcsSettingsViewModel;
        this._nlcsSettings = nlcsSettings;
        this._type = type;

        // The handler reacts only to status, discipline and aspect changes (see RefreshSelection).
        _nlcsSettingsViewModel.PropertyChanged += RefreshSelection;

        // The Activate, Browse and Pick commands get a name and a telemetry dictionary tagged with
        // the browser type. Only Activate has a can-execute check, delegated to the subclass's
        // CanActivate.
        CommandActivate = new RelayCommand(
            x => Activate(),
            _ => CanActivate,
            _commandName_Activate,
            CreateTelemetryDefinitions());

        CommandBrowse = new RelayCommand(
            async x => await Browse(),
            null,
            _commandName_Browse,
            CreateTelemetryDefinitions());

        CommandPick = new RelayCommand(
            async x => await Pick(),
            null,
            _commandName_Pick,
            CreateTelemetryDefinitions());

        // The command parameter is cast straight to INlcsItem, so the bound parameter must be a
        // list item.
        CommandSelect = new RelayCommand(
            o => SubmitSelection((INlcsItem)o),
            null);

        CommandToggleFavourite = new RelayCommand(
            o => ToggleFavourite((INlcsItem)o),
            null);

        CanPick = true;

        // Initialize
        if (selection != null)
        {
            // The field is set directly so the setter's UpdateSettings and auto-activate do not
            // run during construction.
            _selection = ConvertToSelectableItem(selection);
        }
        this._recentlyUsed = new MultiThreadObservableCollection<INlcsItem>(recentlyUsed);
        this._favourites = new MultiThreadObservableCollection<INlcsItem>(favourites);

        // Handlers are attached only after both lists are filled, so loading the stored lists does
        // not write them back to settings.
        _recentlyUsed.CollectionChanged += (s, e) => OnCollectionChanged();
        _favourites.CollectionChanged += (s, e) => OnCollectionChanged();
    }   

    #endregion

    #region Properties

    public ISelectableNlcsItem? Selection
    {
        get => _selection;
        // Null values and the same instance are ignored. Select relies on this: when no item can
        // be created, it falls back to the current Selection and nothing happens. A real change
        // saves settings and, if ActivateOnSelection is set, activates straight away.
        set
        {
            if (value != null && value != _selection)
            {
                _selection = value;
                this.NotifyPropertiesChanged(nameof(Selection), nameof(ShowMakeAChoice));

                UpdateSettings();

                if (ActivateOnSelection)
                {
                    Activate();
                }
            }
        }
    }

    /// <summary>
    /// Builds a new, sorted collection on each read, filtered by SearchTerm when one is set.
    /// Sorting is by layer name unless a subclass overrides OrderList.
    /// </summary>
    public ObservableCollection<INlcsItem> Favourites => new(OrderList(
            !string.IsNullOrEmpty(SearchTerm)
            ? _favourites.Where(x => MatchesFilter(x))
            : _favourites));

    /// <summary>
    /// With no search term this returns the live list in history order, newest first. With a term
    /// it returns a filtered copy.
    /// </summary>
    public ObservableCollection<INlcsItem> RecentlyUsed => !string.IsNullOrEmpty(SearchTerm)
        ? new ObservableCollection<INlcsItem>(_recentlyUsed.Where(x => MatchesFilter(x)))
        : _recentlyUsed;

    public ICommand CommandBrowse { get; set; }

    public ICommand CommandActivate { get; set; }

    public ICommand CommandPick { get; set; }

    public ICommand CommandSelect { get; set; }

    public ICommand CommandToggleFavourite { get; set; }

    public virtual bool ActivateOnSelection { get; set; }

    public bool IsDropdownOpen
    {
        get => _isDropdownOpen;
        set
        {
            // Any open or close of the dropdown clears the search, so both lists show unfiltered
            // next time.
            SearchTerm = string.Empty;
            _isDropdownOpen = value;
            this.NotifyPropertiesChanged(nameof(IsDropdownOpen));
        }
    }

    public bool CanPick
    {
        get => _canPick;
        set
        {
            _canPick = value;
            this.NotifyPropertiesChanged(nameof(CanPick));
        }
    }

    /// <summary>
    /// True when either list has at least one item. ShowMakeAChoice then stays false only once
    /// something is selected.
    /// </summary>
    public bool HasItems => (_favourites?.Any() ?? false) || (_recentlyUsed?.Any() ?? false);

    public bool ShowMakeAChoice => HasItems && Selection == null;

    public string SearchTerm
    {
        get => _searchTerm;
        set
        {
            _searchTerm = value;
            // Favourites and RecentlyUsed are recomputed from SearchTerm, so they are notified
            // together with it.
            this.NotifyPropertiesChanged(nameof(SearchTerm), nameof(Favourites), nameof(RecentlyUsed));
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// An id of 100000 or more marks a custom library entry. For example, a layer with NlcsId
    /// 100005 counts as removed when the custom library no longer returns it. A custom layer id
    /// decides the result before the insert is looked at. For a custom insert, the symbol or
    /// hatching lookup uses the item's own Id. Any other item is never reported as removed.
    /// </summary>
    public bool HasBeenRemoved(INlcsItem nlcsItem)
    {
        if (nlcsItem.Layer != null &&
            nlcsItem.Layer.NlcsId >= 100000)
        {
            return _customLibraryService.GetById(nlcsItem.Layer.NlcsId) == null;
        }

        if (nlcsItem.Insert != null &&
            nlcsItem.Insert.Id >= 100000)
        {
            if (_type == NlcsObjectBrowserType.Symbol)
            {
                return _customLibraryService.GetSymbolById(nlcsItem.Id) == null;
            }
            else if (_type == NlcsObjectBrowserType.Hatching)
            {
                return _customLibraryService.GetHatchingById(nlcsItem.Id) == null;
            }
        }

        return false;
    }

    public async Task RefreshSelectionLayer()
    {
        if (_nlcsService != null &&
            Selection != null)
        {
            // The layer code starts with S for symbols, A for hatchings and G otherwise, and gets
            // D or N appended for the Profile or Hidden aspect.
            string element = _type == NlcsObjectBrowserType.Symbol
                                ? "S"
                                : _type == NlcsObjectBrowserType.Hatching
                                    ? "A"
                                    : "G";

            if (_nlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Profile)
            {
                element += "D";
            }
            else if (_nlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Hidden)
            {
                element += "N";
            }

            // Status and discipline are passed as the enum value names of the last choices in the
            // settings view model.
            string status = _nlcsSettingsViewModel.StatusLastSelected.ToString();
            string discipline = _nlcsSettingsViewModel.DisciplineLastSelected.ToString();

            // A custom layer is rebuilt from its custom library entry. If that entry is gone, the
            // current layer is left unchanged.
            if (Selection.IsCustomLayer)
            {
                var layer = _customLibraryService.GetById(Selection.Layer.NlcsId);
                if (layer != null)
                {
                    Selection.Layer = await _nlcsService.CreateCustomLayer(
                        layer,
                        Selection.MainGroup,
                        status,
                        discipline,
                        element);
                }
            }
            else
            {
                // Standard layers are looked up by the layer's NlcsId, falling back to the
                // selection's own NlcsId when it has no layer yet.
                Selection.Layer = await _nlcsService.GetLayer(
                    Selection.MainGroup,
                    Selection.Layer?.NlcsId ?? Selection.NlcsId,
                    status,
                    discipline,
                    element);
            }

            // The rebuilt layer name is recorded in history, so the new variant moves to the top
            // of the recent list.
            UpdateHistory(Selection.ConvertToNlcsItem());
        }
    }

    #endregion

    #region Internal Methods

    protected virtual void RefreshSelection(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_nlcsSettingsViewModel.StatusLastSelected) ||
            e.PropertyName == nameof(_nlcsSettingsViewModel.DisciplineLastSelected) ||
            e.PropertyName == nameof(_nlcsSettingsViewModel.AspectLastSelected))
        {
            // refresh selection layer properties with updated aspect
            Task.Run(RefreshSelectionLayer).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Passing nlcsItem.Layer.NlcsId means the item must have a layer. Layer and insert ids decide
    /// the custom flags in CreateSelectableItem.
    /// </summary>
    protected ISelectableNlcsItem ConvertToSelectableItem(INlcsItem nlcsItem) =>
        CreateSelectableItem(
            nlcsItem.Id,
            nlcsItem.Layer,
            nlcsItem.MainGroup,
            nlcsItem.Layer.NlcsId,
            nlcsItem.Insert?.Id,
            nlcsItem.Insert);

    protected abstract void UpdateSettings();

    protected abstract void Activate();

    protected async Task Browse()
    {
        var viewModel = await _viewModelFactory.GetCreateNlcsBrowserViewModel(_type);
        var dialogResult = _dialogManager.OpenDialog_NlcsBrowser(viewModel);
        // Runs whatever the dialog result, dropping entries that HasBeenRemoved reports from both
        // lists.
        CheckForRemovedItems();

        if (dialogResult == true && viewModel.SelectedItem != null)
        {
            // History is updated before Select, so the recent list already holds the chosen item
            // when Selection changes.
            UpdateHistory(viewModel.SelectedItem.ConvertToNlcsItem());
            Select(viewModel.SelectedItem.NlcsId, viewModel.SelectedItem.Layer, viewModel.SelectedItem.MainGroup, viewModel.SelectedItem.Insert);
        }
    }

    protected abstract Task Pick();

    /// <summary>
    /// Does nothing without an active document or a selected layer. Inside one transaction it makes
    /// the layer current with its colour, linetype and lineweight. When updateSelection is true, it
    /// also moves every entity in the implied selection onto that layer, then commits.
    /// </summary>
    protected void ActivateSelectionLayer(bool updateSelection)
    {
        var document = _documentManager.ActiveDocument;
        var layerProps = Selection?.Layer;

        if (layerProps != null &&
            document != null)
        {
            using (var transaction = document.StartTransaction(true))
            {
                document.Database.SetCurrentLayer(transaction, layerProps.LayerName, layerProps.Color, layerProps.LineType, layerProps.LineWeight);

                if (updateSelection)
                {
                    var selection = document.Editor.SelectImplied(transaction, AutoCADInterface.Enumerations.DBObjectOpenMode.ForWrite);
                    foreach (var item in selection)
                    {
                        item.UpdateLayer(transaction, layerProps.LayerName);
                    }
                }
                transaction.Commit();
            }
        }
    }

    protected void RaisePickToggled(string toggleName, bool isPicking) => PickToggled?.Invoke(toggleName, isPicking);

    protected void UpdateHistory(INlcsItem selectedItem)
    {
        if (selectedItem == null || selectedItem.Layer == null)
        {
            return;
        }

        // Two entries are the same when they share Id and layer name. An existing copy is removed
        // first, so the item moves to the top rather than appearing twice.
        var existingLayer = _recentlyUsed.FirstOrDefault(x => x.Id == selectedItem.Id && x.Layer.LayerName == selectedItem.Layer.LayerName)!;

        if (existingLayer != null)
        {
            _recentlyUsed.Remove(existingLayer);
        }

        // Items that are already favourites are removed from the recent list but not put back. A
        // favourite never appears in both lists.
        if (_favourites.FirstOrDefault(x => x.Id == selectedItem.Id && x.Layer.LayerName == selectedItem.Layer.LayerName) == null)
        {
            _recentlyUsed.Insert(0, selectedItem);
        }

        // Each call inserts at most one item, so removing index 20 is enough. For example, with 21
        // entries the oldest one at the end is dropped.
        if (_recentlyUsed.Count() > _historyCount)
        {
            _recentlyUsed.RemoveAt(_historyCount);
        }
    }

    /// <summary>
    /// Layer or insert ids of 100000 or more are flagged as custom. The result may be null, which
    /// Select handles by keeping the current selection.
    /// </summary>
    protected ISelectableNlcsItem? CreateSelectableItem(
        int itemId,
        ILayerProperties layer,
        string mainGroup,
        int layerId,
        int? insertId,
        INlcsInsert? insert) =>
        _viewModelFactory.CreateSelectableNlcsItem(
            itemId,
            layer,
            mainGroup,
            _type,
            layerId >= 100000,
            insertId.HasValue && insertId.Value >= 100000,
            insert: insert);

    /// <summary>
    /// Sets the selection, then makes its layer current without touching the drawing's selected
    /// entities.
    /// </summary>
    protected void Select(int id, ILayerProperties layer, string mainGroup, INlcsInsert? insert = null)
    {
        Selection = CreateSelectableItem(id, layer, mainGroup, layer.NlcsId, insert?.Id, insert) ?? Selection;
        ActivateSelectionLayer(false);
    }

    protected virtual IOrderedEnumerable<INlcsItem> OrderList(IEnumerable<INlcsItem> filteredList) => filteredList.OrderBy(x => x.Layer.LayerName);
    
    #endregion

    #region Private Methods

    private IDictionary<string, Func<object?, object?>> CreateTelemetryDefinitions() => CreateTelemetryDefinitions(_type.ToString());

    /// <summary>
    /// Each call makes one "Type" entry returning the browser type name, for example "Symbol".
    /// </summary>
    private IDictionary<string, Func<object?, object?>> CreateTelemetryDefinitions(string type) =>
        new Dictionary<string, Func<object?, object?>>()
        {
            { "Type", (x) => type }
        };

    /// <summary>
    /// Removes any NLCS-layer from the recently used or favourite list if it was a custom layer/symbol that has been removed from the settings
    /// </summary>
    private void CheckForRemovedItems()
    {
        _recentlyUsed.RemoveAll(x => HasBeenRemoved(x));
        _favourites.RemoveAll(x => HasBeenRemoved(x));
    }

    /// <summary>
    /// Used by the dropdown lists. It selects the item, moves it in history and closes the
    /// dropdown, which also clears the search.
    /// </summary>
    private void SubmitSelection(INlcsItem selectedItem)
    {
        Select(selectedItem.Id, selectedItem.Layer, selectedItem.MainGroup, selectedItem.Insert);
        UpdateHistory(selectedItem);
        IsDropdownOpen = false;
    }

    /// <summary>
    /// Moves the item between the two lists, inserting the passed instance at the front of the
    /// other list. An item in neither list changes nothing, though Favourites is still notified.
    /// Each move raises CollectionChanged twice, so settings are saved on each step.
    /// </summary>
    private void ToggleFavourite(INlcsItem item)
    {
        var existingItemInRecent = _recentlyUsed.FirstOrDefault(x => x.Id == item.Id && x.Layer.LayerName == item.Layer.LayerName)!;
        var existingItemInFavourites = _favourites.FirstOrDefault(x => x.Id == item.Id && x.Layer.LayerName == item.Layer.LayerName)!;

        if (existingItemInRecent != null)
        {
            _recentlyUsed.Remove(existingItemInRecent);
            _favourites.Insert(0, item);
        }
        else if (existingItemInFavourites != null)
        {
            _favourites.Remove(existingItemInFavourites);
            _recentlyUsed.Insert(0, item);
        }

        this.NotifyPropertiesChanged(nameof(Favourites));
    }

    private void OnCollectionChanged()
    {
        UpdateSettings();
        this.NotifyPropertiesChanged(nameof(HasItems), nameof(ShowMakeAChoice));
    }

    /// <summary>
    /// Case-insensitive substring match on the layer name or, when there is an insert, its display
    /// name.
    /// </summary>
    private bool MatchesFilter(INlcsItem item) =>
        string.IsNullOrEmpty(SearchTerm) ||
        item.Layer.LayerName.ToUpper().Contains(SearchTerm.ToUpper()) ||
        (item.Insert != null && item.Insert.DisplayName.ToUpper().Contains(SearchTerm.ToUpper()));

    #endregion
}
