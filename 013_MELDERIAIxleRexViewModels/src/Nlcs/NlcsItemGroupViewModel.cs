/*
 * Builds one column of the browser by merging standard NLCS records with custom library objects
 * and inserts in Refresh. Every group registers itself in a static list of weak references, so
 * UpdateClipBoard can raise CanPaste on each live group without keeping discarded groups alive.
 * The clipboard is a single static value shared by all groups and is compared against Parent to
 * decide whether pasting is allowed. CreateItem is internal and static, so it can map standard
 * records to item view models outside a group as well.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

/// <summary>
/// One column of the NLCS browser: the children of Parent (for the top group, the objects of the
/// main group), standard records first, then the custom library's entries.
/// </summary>
public class NlcsItemGroupViewModel : NotifyChangeBase, INlcsItemGroupViewModel
{
    /// <summary>
    /// Dead references are pruned each time a group is constructed. All access to the list takes a
    /// lock on it.
    /// </summary>
    private static readonly List<WeakReference<NlcsItemGroupViewModel>> _instances = new();
    private static object _clipBoard;

    private readonly ICustomLibraryService _customLibraryService;
    private readonly INlcsService _nlcsService;
    private readonly NlcsObjectBrowserType _browserType;
    private readonly bool _isTopGroup;
    private IEnumerable<INlcsItemViewModel> _items = Enumerable.Empty<INlcsItemViewModel>();

    public NlcsItemGroupViewModel(ICustomLibraryService customLibraryService, INlcsService nlcsService,
        INlcsItemViewModel parent, NlcsObjectBrowserType browserType, bool isTopGroup)
    {
        _customLibraryService = customLibraryService;
        _nlcsService = nlcsService;
        Parent = parent;
        _browserType = browserType;
        _isTopGroup = isTopGroup;

        lock (_instances)
        {
            _instances.RemoveAll(x => !x.TryGetTarget(out _));
            _instances.Add(new WeakReference<NlcsItemGroupViewModel>(this));
        }
    }

    public INlcsItemViewModel Parent { get; }

    public IEnumerable<INlcsItemViewModel> Items
    {
        get => _items;
        private set
        {
            _items = value;
            NotifyPropertiesChanged(nameof(Items), nameof(HasData));
        }
    }

    /// <summary>
    /// The Items setter raises HasData together with Items.
    /// </summary>
    public bool HasData => Items.Any();

    /// <summary>
    /// Without a parent nothing can be added. Browsers that are neither symbol nor hatching
    /// browsers check whether the parent accepts a layer.
    /// </summary>
    public bool CanAddNewItem => Parent != null && _browserType switch
    {
        NlcsObjectBrowserType.Symbol => Parent.CanAddSymbol,
        NlcsObjectBrowserType.Hatching => Parent.CanAddHatching,
        _ => Parent.CanAddLayer,
    };

    /// <summary>
    /// Something must be copied or cut, the parent must take a new child, and an object is never
    /// pasted into itself or into one of its own descendants.
    /// </summary>
    public bool CanPaste
    {
        get
        {
            if (_clipBoard == null || !CanAddNewItem)
            {
                return false;
            }

            // The cycle check runs only when the parent is custom and the clipboard holds a custom
            // library object. For example, with folder A cut, pasting into A's own column (same
            // id) or into a child of A is refused. A custom parent that is missing from the
            // library also refuses the paste. Other clipboard contents, including inserts, pass.
            if (Parent.IsCustom && _clipBoard is ICustomLibraryObject clip)
            {
                var parent = _customLibraryService.GetById(Parent.Id);
                return parent != null && parent.Id != clip.Id && !parent.IsDescendantOf(clip);
            }

            return true;
        }
    }

    public string CannotPaste_ReasonPhrase { get; set; }

    public string CannotCreateNew_ReasonPhrase { get; set; }

    /// <summary>
    /// Keeps the copied or cut object or insert, which every group checks in CanPaste.
    /// </summary>
    public static void UpdateClipBoard(object nlcsObject)
    {
        _clipBoard = nlcsObject;
        List<NlcsItemGroupViewModel> live;
        lock (_instances)
        {
            // A snapshot of the live groups is taken under the lock, and the notifications are
            // raised after the lock is released.
            live = _instances.Select(x => x.TryGetTarget(out var group) ? group : null).Where(x => x != null).ToList();
        }

        live.ForEach(x => x.NotifyPropertyChanged(nameof(CanPaste)));
    }

    public void CloseFolders()
    {
        // Only items with children are closed.
        foreach (var item in Items.Where(x => x.HasChildren))
        {
            item.ToggleOpen(false);
        }
    }

    public bool ContainsItem(INlcsItemViewModel item)
    {
        // A null item is never contained.
        return item != null && Items.Any(x => IsSameItem(x, item));
    }

    /// <summary>
    /// Items are built in a fixed order: standard records, then custom objects, then custom
    /// inserts. The top group reads all objects of the main group. A standard parent reads its
    /// children plus its standard inserts. A custom parent gets no standard records, so records
    /// stays null.
    /// </summary>
    public async Task Refresh(int? openFolderId = null)
    {
        var searchSymbols = _browserType == NlcsObjectBrowserType.Symbol;
        var searchHatchings = _browserType == NlcsObjectBrowserType.Hatching;
        var mainGroup = Parent.MainGroupKey;
        var items = new List<INlcsItemViewModel>();

        IEnumerable<INlcsRecord> records = null;
        if (_isTopGroup)
        {
            records = await _nlcsService.GetObjects(mainGroup, searchSymbols, searchHatchings);
        }
        else if (!Parent.IsCustom)
        {
            records = await _nlcsService.GetChildren(mainGroup, Parent.Id, searchSymbols, searchHatchings);

            // An object's standard inserts, named by its symbol or hatching info, follow its child objects.
            var info = searchSymbols ? Parent.SymbolInfo : searchHatchings ? Parent.HatchingInfo : null;
            if (Parent.Type == NlcsRecordType.Object && !string.IsNullOrEmpty(info))
            {
                var inserts = searchSymbols ? await _nlcsService.GetSymbols(info) : await _nlcsService.GetHatchings(info);
                records = (records ?? Enumerable.Empty<INlcsRecord>()).Concat(inserts ?? Enumerable.Empty<INlcsRecord>());
            }
        }

        foreach (var record in records ?? Enumerable.Empty<INlcsRecord>())
        {
            items.Add(await CreateItem(_nlcsService, _customLibraryService, record, _browserType));
        }

        // Custom entries at the top of a main group have no parent (ParentId 0).
        var parentId = _isTopGroup ? 0 : Parent.Id;
        foreach (var customObject in _customLibraryService.LoadChildren(mainGroup, parentId, searchSymbols, searchHatchings))
        {
            var options = await NlcsItemOptions.GenerateOptions(_nlcsService, customObject, _browserType);
            // A custom object is also shown as a folder when the custom library holds children for
            // it, which costs one extra LoadChildren call per object.
            var hasChildren = customObject.HasChildren || _customLibraryService.LoadChildren(customObject.MainGroup, customObject.Id, searchSymbols, searchHatchings).Any();
            items.Add(new NlcsItemViewModel(customObject.Id, customObject.MainGroup, customObject.DisplayName, hasChildren, customObject.Type,
                options.CanAddLayer, options.CanAddSymbol, options.CanAddHatching, options.CanDuplicate, isCustom: true)
            {
                ParentId = customObject.ParentId,
                ParentMainGroup = mainGroup
            });
        }

        // Custom inserts are never listed in the top group. Their items take no new children and
        // can only be duplicated.
        foreach (var insert in _isTopGroup ? Enumerable.Empty<ICustomInsert>() : CustomInserts(_customLibraryService, Parent.Id, _browserType))
        {
            items.Add(new NlcsItemViewModel(insert.Id, mainGroup, insert.DisplayName, false, searchSymbols ? NlcsRecordType.Symbol : NlcsRecordType.Hatching,
                false, false, false, true, isCustom: true)
            {
                ParentId = insert.ParentId,
                ParentMainGroup = mainGroup
            });
        }

        if (openFolderId != null)
        {
            // Only the first item with that id that has children is opened.
            items.FirstOrDefault(x => x.Id == openFolderId && x.HasChildren)?.ToggleOpen(true);
        }

        // Items is assigned once the list is complete, so Items and HasData are raised once for
        // each refresh.
        Items = items;
        NotifyPropertiesChanged(nameof(CanAddNewItem), nameof(CanPaste));
    }

    /// <summary>
    /// A standard record also counts as a folder when the custom library holds children for it.
    /// </summary>
    internal static async Task<INlcsItemViewModel> CreateItem(INlcsService nlcsService, ICustomLibraryService customLibraryService,
        INlcsRecord record, NlcsObjectBrowserType browserType)
    {
        var options = await NlcsItemOptions.GenerateOptions(nlcsService, record, browserType);
        var info = browserType == NlcsObjectBrowserType.Symbol ? record.SymbolInfo : browserType == NlcsObjectBrowserType.Hatching ? record.HatchingInfo : null;
        // This folder test matches what Refresh lists. For example, in the symbol browser a
        // standard object with no child records but non-empty SymbolInfo is still a folder,
        // because Refresh appends its symbols.
        var hasChildren = record.HasChildren || customLibraryService.LoadChildren(record.MainGroup, record.Id,
            browserType == NlcsObjectBrowserType.Symbol, browserType == NlcsObjectBrowserType.Hatching).Any()
            || (record.Type == NlcsRecordType.Object && (!string.IsNullOrEmpty(info) || CustomInserts(customLibraryService, record.Id, browserType).Any()));
        return new NlcsItemViewModel(record.Id, record.MainGroup, record.Name, hasChildren, record.Type,
            options.CanAddLayer, options.CanAddSymbol, options.CanAddHatching, options.CanDuplicate,
            record.SymbolInfo, record.HatchingInfo)
        {
            ParentId = record.ParentId,
            ParentMainGroup = record.ParentMainGroup
        };
    }

    private static IEnumerable<ICustomInsert> CustomInserts(ICustomLibraryService customLibraryService, int parentId, NlcsObjectBrowserType browserType) =>
        browserType switch
        {
            NlcsObjectBrowserType.Symbol => customLibraryService.LoadSymbols(parentId),
            NlcsObjectBrowserType.Hatching => customLibraryService.LoadHatchings(parentId),
            _ => Enumerable.Empty<ICustomInsert>(),
        };

    internal static bool IsSameItem(INlcsItemViewModel a, INlcsItemViewModel b)
    {
        // A standard item and a custom item with the same id, or items from different main groups,
        // are not the same item.
        return a.Id == b.Id && a.IsCustom == b.IsCustom && a.MainGroupKey == b.MainGroupKey;
    }
}
