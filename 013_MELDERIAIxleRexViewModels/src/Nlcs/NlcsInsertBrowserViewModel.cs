/*
 * Lists the symbols or hatchings of the standard NLCS library and the custom library through the
 * base browser, and turns a chosen insert into a selectable item on the layer of the object it
 * belongs to. Nearly every action first resolves the list item with GetInsert: custom items come
 * from the custom library service, standard ones from the NLCS service, and an item whose record
 * type differs from this browser's kind gives null. Creating, duplicating and editing open the
 * insert editor, and only a confirmed dialog leads to Save and a reload of the group. Copy and Cut
 * keep the insert in one of two fields and pass it to NlcsItemGroupViewModel.UpdateClipBoard so
 * every open group can update CanPaste; Paste reads whichever field is set.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

/// <summary>
/// Browser for the symbols or the hatchings of the NLCS library and the custom library: the inserts
/// of an object are listed under it, and a chosen insert is selected with its object's layer.
/// Custom inserts are created, duplicated, edited, removed, copied, cut and pasted.
/// </summary>
public class NlcsInsertBrowserViewModel : NlcsBrowserViewModel
{
    /// <summary>
    /// Copy sets _cutInsert to null and Cut sets _copiedInsert to null, so at most one of them
    /// holds an insert. Paste leaves both as they are.
    /// </summary>
    private INlcsInsert _copiedInsert;
    private ICustomInsert _cutInsert;

    protected NlcsInsertBrowserViewModel(INlcsService nlcsService, ICustomLibraryService customLibraryService, IDialogManager dialogManager,
        IViewModelFactory viewModelFactory, INlcsSettingsViewModel nlcsSettingsViewModel, NlcsObjectBrowserType browserType,
        IMessageHandler messageHandler, ILanguageResourceManager languageResourceManager)
        : base(nlcsService, customLibraryService, dialogManager, viewModelFactory, nlcsSettingsViewModel, browserType, messageHandler, languageResourceManager)
    {
    }

    /// <summary>
    /// Pasting is possible only with something copied or cut and a selected list item that accepts
    /// this browser's kind: symbols in the symbol browser, hatchings otherwise.
    /// </summary>
    public override bool CanAddNew => (_copiedInsert != null || _cutInsert != null) && SelectedListItem != null
        && (IsSymbol ? SelectedListItem.CanAddSymbol : SelectedListItem.CanAddHatching);

    protected override NlcsRecordType Type => IsSymbol ? NlcsRecordType.Symbol : NlcsRecordType.Hatching;

    private bool IsSymbol => _browserType == NlcsObjectBrowserType.Symbol;

    /// <summary>
    /// The constructor is protected, so instances come from here, and Initialize is awaited before
    /// the browser is returned to the caller.
    /// </summary>
    public static async Task<INlcsBrowserViewModel> Create(INlcsService nlcsService, ICustomLibraryService customLibraryService, IDialogManager dialogManager,
        IViewModelFactory viewModelFactory, INlcsSettingsViewModel nlcsSettingsViewModel, NlcsObjectBrowserType browserType,
        IMessageHandler messageHandler, ILanguageResourceManager languageResourceManager)
    {
        var result = new NlcsInsertBrowserViewModel(nlcsService, customLibraryService, dialogManager, viewModelFactory, nlcsSettingsViewModel,
            browserType, messageHandler, languageResourceManager);
        await result.Initialize();
        return result;
    }

    protected override Task<IEnumerable<INlcsRecord>> GetSearchResults(string mainGroup, string searchTerm) =>
        IsSymbol ? _nlcsService.SearchSymbols(mainGroup, searchTerm) : _nlcsService.SearchHatchings(mainGroup, searchTerm);

    /// <summary>
    /// The choice can be confirmed only when an insert was resolved and its layer has a non-empty
    /// name.
    /// </summary>
    protected override bool CheckOk() => SelectedItem?.Insert != null && !string.IsNullOrEmpty(SelectedItem.Layer?.LayerName);

    /// <summary>
    /// The selected item carries the insert, under the insert's id, on the layer of the object it belongs to.
    /// </summary>
    protected override async Task<ISelectableNlcsItem> CreateSelectableItem(INlcsItemViewModel item)
    {
        var insert = await GetInsert(item);
        // An item with no parent falls back to 0. Parent ids at or above
        // CustomLibrary.CustomLibraryStartId belong to custom objects, so the layer is looked up
        // as a custom layer.
        var parentId = item.ParentId ?? 0;
        var isCustomLayer = parentId >= CustomLibrary.CustomLibraryStartId;
        // No layer is looked up when the insert was not found, and a missing layer makes the whole
        // result null.
        var layer = insert == null ? null : await GetItemLayer(parentId, item.MainGroupKey, isCustomLayer);
        return layer == null ? null : _viewModelFactory.CreateSelectableNlcsItem(insert.Id, layer, item.MainGroupKey, _browserType, isCustomLayer, item.IsCustom, insert);
    }

    protected override void RemoveFromLibrary(INlcsItemViewModel item)
    {
        if (IsSymbol)
            _customLibraryService.RemoveSymbol(item.Id);
        else
            _customLibraryService.RemoveHatching(item.Id);
    }

    protected override async Task CreateChildObject(INlcsItemViewModel parent)
    {
        // The new insert is created under the parent object but is saved only when the editor is
        // confirmed. After saving, the group is reloaded and the parent's children are loaded
        // again.
        var parentObject = await GetObject(parent);
        if (parentObject != null)
        {
            var insert = IsSymbol ? _customLibraryService.CreateSymbol(parentObject) : _customLibraryService.CreateHatching(parentObject);
            if (OpenEditor(insert, true, false) is { } vm)
            {
                Save(vm, insert, true);
                await ReloadGroup(parent, true);
                await LoadChildren(parent);
            }
        }
    }

    protected override async Task Duplicate(INlcsItemViewModel original)
    {
        var insert = await GetInsert(original);
        if (insert != null)
        {
            // A custom insert is duplicated as it is. A standard insert is duplicated with its
            // parent id (0 when it has none) and this browser's record type.
            var copy = insert is ICustomInsert custom ? _customLibraryService.Duplicate(custom) : _customLibraryService.Duplicate(insert, original.ParentId ?? 0, Type);
            if (OpenEditor(copy, true, false) is { } vm)
            {
                Save(vm, copy, true);
                await ReloadGroup(original, false);
            }
        }
    }

    /// <summary>
    /// Only custom inserts can be edited; standard ones get a read-only message instead.
    /// </summary>
    protected override async Task Edit(INlcsItemViewModel item)
    {
        if (!item.IsCustom)
        {
            _messageHandler.ShowMessage(MessageOption.GenerateOkOption(), "Nlcs_Edit_Readonly");
        }
        else if (await GetInsert(item) is ICustomInsert insert && OpenEditor(insert, false, false) is { } vm)
        {
            Save(vm, insert, false);
            await ReloadGroup(item, false);
        }
    }

    protected override async Task View(INlcsItemViewModel item)
    {
        var insert = await GetInsert(item);
        if (insert != null)
        {
            // The editor takes only custom inserts, so a standard insert is shown through a
            // duplicate. The editor opens read-only, and its result is neither checked nor saved.
            OpenEditor(insert as ICustomInsert ?? _customLibraryService.Duplicate(insert, item.ParentId ?? 0, Type), false, true);
        }
    }

    protected override async Task Copy(INlcsItemViewModel item)
    {
        var insert = await GetInsert(item);
        if (insert != null)
        {
            _copiedInsert = insert;
            _cutInsert = null;
            NlcsItemGroupViewModel.UpdateClipBoard(insert);
        }
        else
            ShowError_CutOrCopyItemNotFound();
    }

    /// <summary>
    /// Only custom inserts can be cut.
    /// </summary>
    protected override void Cut(INlcsItemViewModel item)
    {
        // Looks up the item's id only in the custom library, so the lookup is made only for custom
        // inserts. Any other item, or an item of the wrong type, gets the not-found error.
        var insert = item.Type != Type ? null : IsSymbol ? _customLibraryService.GetSymbolById(item.Id) : _customLibraryService.GetHatchingById(item.Id);
        if (insert != null)
        {
            _copiedInsert = null;
            _cutInsert = insert;
            NlcsItemGroupViewModel.UpdateClipBoard(insert);
        }
        else
            ShowError_CutOrCopyItemNotFound();
    }

    /// <summary>
    /// A copy keeps its source; a cut insert moves, so the group it came from is refreshed as well.
    /// </summary>
    protected override async Task Paste(INlcsItemGroupViewModel newGroup)
    {
        // A cut insert is chosen before a copied one. At most one of them is set.
        var original = _cutInsert ?? _copiedInsert;
        if (original == null)
        {
            ShowError_NoItemToPaste();
            return;
        }

        var newParent = await GetObject(newGroup.Parent);
        // The source group is found among the groups currently shown by looking for a custom item
        // with the cut insert's id. This search runs before the insert is pasted.
        var oldGroup = _cutInsert == null ? null : ItemGroups.FirstOrDefault(g => g.Items.Any(x => x.IsCustom && x.Id == _cutInsert.Id));
        // The last argument is true for a cut, so the service moves the insert instead of copying
        // it.
        if (IsSymbol)
            _customLibraryService.PasteSymbol(original, newParent, _cutInsert != null);
        else
            _customLibraryService.PasteHatching(original, newParent, _cutInsert != null);

        // Only a cut has a source group to refresh. When the source group is not among the groups
        // shown, only the target group is refreshed.
        if (oldGroup != null)
        {
            await oldGroup.Refresh();
            await ClearLastItem(_cutInsert.ParentId);
        }

        await newGroup.Refresh();
    }

    private async Task<INlcsInsert> GetInsert(INlcsItemViewModel item)
    {
        // A mismatched record type returns null. Callers treat this as not found, so objects
        // listed in this browser never reach insert logic.
        if (item.Type != Type)
            return null;
        if (item.IsCustom)
            return IsSymbol ? _customLibraryService.GetSymbolById(item.Id) : _customLibraryService.GetHatchingById(item.Id);
        return IsSymbol ? await _nlcsService.GetSymbol(item.MainGroupKey, item.Id) : await _nlcsService.GetHatching(item.MainGroupKey, item.Id);
    }

    private async Task<INlcsObject> GetObject(INlcsItemViewModel item) =>
        item.IsCustom ? _customLibraryService.GetById(item.Id) : await _nlcsService.GetObjectById(item.MainGroupKey, item.Id);

    /// <summary>
    /// Returns the editor view model only when the dialog returns true. A cancelled dialog (false
    /// or null) gives null, and callers then skip saving.
    /// </summary>
    private ICustomInsertViewModel OpenEditor(ICustomInsert insert, bool isNew, bool isReadOnly)
    {
        var vm = IsSymbol
            ? _viewModelFactory.CreateCustomSymbolViewModel(_customLibraryService, _nlcsService, insert, isNew, isReadOnly)
            : _viewModelFactory.CreateCustomHatchingViewModel(_customLibraryService, _nlcsService, insert, isNew, isReadOnly);
        return _dialogManager.OpenDialog_EditCustomInsert(vm) == true ? vm : null;
    }

    /// <summary>
    /// The editor has named the insert and chosen its file: a symbol is saved from the whole drawing or
    /// from the block chosen in it, a hatching from its pattern file.
    /// </summary>
    private void Save(ICustomInsertViewModel vm, ICustomInsert insert, bool isNew)
    {
        // An empty string, never null, is passed when the editor does not show the drawing's
        // blocks or no block is chosen.
        var block = vm.ShowBlocksInDrawing ? vm.SelectedBlock?.Name ?? string.Empty : string.Empty;
        if (IsSymbol && isNew)
            _customLibraryService.SaveSymbol(insert, vm.LoadedFile, block);
        else if (IsSymbol)
            _customLibraryService.EditSymbol(insert, vm.LoadedFile, block);
        else if (isNew)
            _customLibraryService.SaveHatching(insert, vm.LoadedFile);
        else
            _customLibraryService.EditHatching(insert, vm.LoadedFile);
    }
}
