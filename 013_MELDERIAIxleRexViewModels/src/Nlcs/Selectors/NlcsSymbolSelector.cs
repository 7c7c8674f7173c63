/*
 * Selects NLCS symbols, builds on NlcsSelectorBase with the symbol browser type, and reads and
 * writes the symbol lists and last choice in NlcsSettings. Activating makes the selected layer
 * current and then inserts the symbol block repeatedly at the general scale. Picking reads a block
 * reference from the drawing and finds both its layer and its symbol by name. Lists are ordered by
 * symbol name, then layer name.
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
using MELDERIA.IxleRex.Core.Extensions;

namespace MELDERIA.IxleRex.ViewModels.Nlcs.Selectors;

public class NlcsSymbolSelector : NlcsSelectorBase
{
    /// <summary>
    /// Supplies the drawing scale used to size inserted symbols.
    /// </summary>
    private readonly GeneralSettings _generalSettings;

    public NlcsSymbolSelector(
        IDocumentManager documentManager,
        IDialogManager dialogManager,
        ILanguageResourceManager languageResourceManager,
        ISelectionHandler selectionHandler,
        IViewModelFactory viewModelFactory,
        INlcsService nlcsService,
        ICustomLibraryService customLibraryService,
        INlcsSettingsViewModel nlcsSettingsViewModel,
        GeneralSettings generalSettings,
        NlcsSettings nlcsSettings)
        : base(
              documentManager,
              dialogManager,
              languageResourceManager,
              selectionHandler,
              viewModelFactory,
              nlcsService,
              customLibraryService,
              nlcsSettingsViewModel,
              nlcsSettings,
              nlcsSettings.RecentlyUsed_Symbols,
              nlcsSettings.Favourites_Symbols,
              nlcsSettings.SymbolLastSelected,
              NlcsObjectBrowserType.Symbol)
    {
        this._generalSettings = generalSettings;
    }

    #region Properties

    /// <summary>
    /// Stored in NlcsSettings rather than in the view model, so the choice to insert on selection
    /// is kept with the other symbol settings.
    /// </summary>
    public override bool ActivateOnSelection
    {
        get => _nlcsSettings.InsertSymbolOnSelection;
        set => _nlcsSettings.InsertSymbolOnSelection = value;
    }

    /// <summary>
    /// Only a selection with an insert can be activated, since Activate needs the block to place.
    /// </summary>
    protected override bool CanActivate => Selection?.Insert != null;

    #endregion

    protected override void Activate()
    {
        if (Selection != null &&
            Selection.Layer != null &&
            Selection.Insert != null)
        {
            ActivateSelectionLayer(false);

            var document = _documentManager.ActiveDocument;
            // The scale factor comes from the insert, the general scale setting and the active
            // document's units.
            var scale = Selection.Insert.GetScaleFactor(_generalSettings.Scale, document.Units);
            var isContinuous = true;

            var blockAttributeHandler = _viewModelFactory.CreateBlockAttributeHandler(document);

            // InsertSymbol is called again each time it returns true, so one activation can place
            // several symbols. The loop ends as soon as it returns false.
            while (isContinuous == true)
            {
                isContinuous = document.InsertSymbol(blockAttributeHandler, Selection.GetFolderPath(), Selection.Insert.FullName, scale);
            }
        }
    }

    protected override async Task Pick()
    {
        // PickToggled is raised with true before the drawing prompt and with false after the
        // lookup ends, whether or not the pick found a match.
        RaisePickToggled(nameof(NlcsSymbolSelector), true);

        var symbol = _selectionHandler.SelectEntity<IBlockReference>(
            _languageResourceManager.GetTranslatedValueByKey("PromptMessages_SelectSymbol"),
            _languageResourceManager.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Symbol"),
            AutoCADInterface.Enumerations.DBObjectOpenMode.ForRead);

        if (symbol != null)
        {
            // The block's layer must be found first; only then is the symbol looked up by block
            // name. Each failure writes a translated message to the command line.
            var layerSearchResult = await _nlcsService.FindLayerByName(symbol.Layer);
            if (layerSearchResult != null &&
                layerSearchResult.HasBeenFound)
            {
                var symbolSearchResult = await _nlcsService.FindSymbolByName(symbol.Name);
                if (symbolSearchResult != null &&
                    symbolSearchResult.HasBeenFound)
                {
                    Select(symbolSearchResult.Id, layerSearchResult.Layer, symbolSearchResult.MainGroup, symbolSearchResult.Insert);
                    // Records the newly selected item in history, moving it to the top of the
                    // recent list.
                    UpdateHistory(Selection.ConvertToNlcsItem());
                }
                else
                {
                    var message = string.Format(
                        _languageResourceManager.GetTranslatedValueByKey("PromptMessages_SymbolNotFound"),
                        symbol.Name);
                    _documentManager.ActiveDocument.Editor.WriteMessage($"\n{message}\n");
                }
            }
            else
            {
                var message = string.Format(
                    _languageResourceManager.GetTranslatedValueByKey("PromptMessages_LayerNotFound"),
                    symbol.Layer);
                _documentManager.ActiveDocument.Editor.WriteMessage($"\n{message}\n");
            }
        }

        RaisePickToggled(nameof(NlcsSymbolSelector), false);
    }

    protected override void UpdateSettings()
    {
        if (Selection != null)
        {
            _nlcsSettings.SymbolLastSelected = Selection.ConvertToNlcsItem();
        }

        // Only concrete NlcsItem instances are saved to the settings; other INlcsItem
        // implementations are left out.
        _nlcsSettings.RecentlyUsed_Symbols = _recentlyUsed.Where(x => x is NlcsItem).Cast<NlcsItem>();
        _nlcsSettings.Favourites_Symbols = _favourites.Where(x => x is NlcsItem).Cast<NlcsItem>();
    }

    /// <summary>
    /// Sorts by insert name and then layer name. With the default string ordering, items without an
    /// insert sort first.
    /// </summary>
    protected override IOrderedEnumerable<INlcsItem> OrderList(IEnumerable<INlcsItem> filteredList) => filteredList.OrderBy(x => x.Insert?.Name).ThenBy(x => x.Layer.LayerName);
}
