/*
 * Drives the layer browser: it searches layer records, opens edit and view dialogs for them, and
 * keeps a one-item clipboard for copy, cut and paste. Instances come from Create, which runs the
 * base Initialize and then caches the keys of two main group lists. Those keys decide whether a
 * new or edited object may be enabled for symbols and hatchings. Copy and Cut each clear the
 * other's field, so at most one object waits to be pasted. Library records are read through
 * INlcsService and custom ones through ICustomLibraryService, chosen by each item's IsCustom flag.
 */
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public class NlcsObjectBrowserViewModel : NlcsBrowserViewModel
    {
        #region Fields

        private MELDERIA.IxleRex.Interfaces.Models.INlcsObject _copiedObject;
        private ICustomLibraryObject _cutObject;
        /// <summary>
        /// These start as empty lists so Contains works even before Create replaces them with the
        /// loaded keys.
        /// </summary>
        private IEnumerable<string> _symbolMainGroups = new List<string>();
        private IEnumerable<string> _hatchingMainGroups = new List<string>();

        protected NlcsObjectBrowserViewModel(INlcsService nlcsService, ICustomLibraryService customLibraryService, IDialogManager dialogManager, IViewModelFactory viewModelFactory, INlcsSettingsViewModel nlcsSettingsViewModel, IMessageHandler errorHandler, ILanguageResourceManager languageResourceManager) : base(nlcsService, customLibraryService, dialogManager, viewModelFactory, nlcsSettingsViewModel, NlcsObjectBrowserType.Layer, errorHandler, languageResourceManager)
        {

        }
        #endregion fields

        #region Properties

        /// <summary>
        /// Pasting is offered only when something is on the clipboard and the selected entry's
        /// options allow adding a sublayer.
        /// </summary>
        public override bool CanAddNew => (_copiedObject != null || _cutObject != null) && SelectedListItem != null && SelectedListItem.CanAddLayer;

        protected override MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType Type { get => MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Object; }
        #endregion properties

        #region Methods
        public static async Task<INlcsBrowserViewModel> Create(INlcsService nlcsService, ICustomLibraryService customLibraryService, IDialogManager dialogManager, IViewModelFactory viewModelFactory, INlcsSettingsViewModel nlcsSettingsViewModel, IMessageHandler errorHandler, ILanguageResourceManager languageResourceManager)
        {
            var result = new NlcsObjectBrowserViewModel(nlcsService, customLibraryService, dialogManager, viewModelFactory, nlcsSettingsViewModel, errorHandler, languageResourceManager);
            await result.Initialize();
            // The two GetMainGroups calls differ only in which of the last two flags is true; the
            // returned keys go into the symbol list and the hatching list respectively.
            result._symbolMainGroups = (await result._nlcsService.GetMainGroups(false, true, false))?.Select(x => x.Key);
            result._hatchingMainGroups = (await result._nlcsService.GetMainGroups(false, false, true))?.Select(x => x.Key);
            return result;
        }
        #endregion methods

        #region Search
        protected override async Task<IEnumerable<MELDERIA.IxleRex.Interfaces.Models.Nlcs.INlcsRecord>> GetSearchResults(string mainGroup, string searchTerm)
        {
            return await _nlcsService.SearchLayers(mainGroup, SearchTerm);
        }
        #endregion search

        #region Interaction

        protected override bool CheckOk()
        {
            // The dialog can only be confirmed when the selection carries a layer with a non-empty
            // name.
            return SelectedItem != null && SelectedItem.Layer != null && !string.IsNullOrEmpty(SelectedItem.Layer.LayerName);
        }
        #endregion interaction

        #region Item treatment
        #region Commands
        protected override async Task CreateChildObject(INlcsItemViewModel parent)
        {
            MELDERIA.IxleRex.Core.Interfaces.ICustomLibraryObject newObject = null;
            // A folder parent yields a fresh object in the folder's main group. Any other parent
            // is first loaded from the custom library or the NLCS service, and the new object is
            // created as its child with this browser's Object type. If that load returns null,
            // nothing further happens.
            if (parent.Type == MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Folder)
            {
                newObject = _customLibraryService.CreateObject(parent.MainGroupKey);
            }
            else
            {
                var original = parent.IsCustom ? _customLibraryService.GetById(parent.Id) : await _nlcsService.GetObjectById(parent.MainGroupKey, parent.Id);
                if (original != null)
                    newObject = _customLibraryService.CreateChildObject(original, Type);
            }

            if (newObject != null)
            {
                // Membership of the object's main group in the cached lists decides whether the
                // dialog may enable it for symbols or hatchings.
                var enableForSymbol = _symbolMainGroups.Contains(newObject.MainGroup);
                var enableForHatchings = _hatchingMainGroups.Contains(newObject.MainGroup);
                var vm = _viewModelFactory.CreateCustomLibraryObjectViewModel(_nlcsService, newObject, true, false, enableForSymbol, enableForHatchings);

                // Only an explicit true from the dialog saves; false or null discards the new
                // object.
                if (_dialogManager.OpenDialog_EditCustomLibraryObject(vm) == true)
                {
                    _customLibraryService.SaveLibraryObject(vm.CustomLibraryObject);
                    // After saving, the parent's group is reloaded and the last group is refreshed
                    // to show the new custom record. The parent is expanded only if it can still
                    // be found by id in the rebuilt groups.
                    await ReloadGroup(parent, true);

                    // Find the last item group
                    var g = ItemGroups.Last();

                    // Reload and view the new custom record in the parent category group
                    await g.Refresh();

                    // Find the group that holds the parent
                    var newParent = ItemGroups.FirstOrDefault(x => x.ContainsItem(parent));

                    // Find the item with the parent's id
                    var newItem = newParent?.Items?.FirstOrDefault(x => x.Id == parent.Id);

                    // Finally, expand the parent of the new item
                    if (newItem != null)
                    {
                        await LoadChildren(parent);
                        parent.ToggleOpen(true);
                    }
                }
            }
        }

        protected override async Task Duplicate(INlcsItemViewModel original)
        {
            var dsObj = original.IsCustom ? _customLibraryService.GetById(original.Id) : await _nlcsService.GetObjectById(original.MainGroupKey, original.Id);
            if (dsObj != null)
            {
                // Duplicating creates an unsaved copy that is stored only if the edit dialog
                // returns true, after which the original's group is reloaded.
                var newObj = _customLibraryService.Duplicate(dsObj, Type);
                if (newObj != null)
                {
                    var enableForSymbol = _symbolMainGroups.Contains(newObj.MainGroup);
                    var enableForHatchings = _hatchingMainGroups.Contains(newObj.MainGroup);
                    var vm = _viewModelFactory.CreateCustomLibraryObjectViewModel(_nlcsService, newObj, true, false, enableForSymbol, enableForHatchings);
                    if (_dialogManager.OpenDialog_EditCustomLibraryObject(vm) == true)
                    {
                        _customLibraryService.SaveLibraryObject(vm.CustomLibraryObject);
                        await ReloadGroup(original, false);
                    }
                }
            }
        }

        protected override async Task Edit(INlcsItemViewModel item)
        {
            // Only custom items can be edited; library items produce the read-only message
            // instead.
            if (item.IsCustom)
            {
                var ixleRexItem = _customLibraryService.GetById(item.Id);
                if (ixleRexItem != null)
                {
                    var enableForSymbol = _symbolMainGroups.Contains(ixleRexItem.MainGroup);
                    var enableForHatchings = _hatchingMainGroups.Contains(ixleRexItem.MainGroup);
                    var vm = _viewModelFactory.CreateCustomLibraryObjectViewModel(_nlcsService, ixleRexItem, false, false, enableForSymbol, enableForHatchings);
                    if (_dialogManager.OpenDialog_EditCustomLibraryObject(vm) == true)
                    {
                        // The dialog edits ixleRexItem itself, so the changed object is passed on
                        // to be stored.
                        _customLibraryService.Edit(ixleRexItem);
                        await ReloadGroup(item, false);
                    }
                }
            }
            else
                _messageHandler.ShowMessage(Core.Models.MessageOption.GenerateOkOption(), "Nlcs_Edit_Readonly");
        }

        protected override async Task View(INlcsItemViewModel item)
        {
            var dsObj = item.IsCustom ? _customLibraryService.GetById(item.Id) : await _nlcsService.GetObjectById(item.MainGroupKey, item.Id);
            // A library item that is not found under its own main group is tried once more in main
            // group "ZZ".
            if (!item.IsCustom && dsObj == null)
                dsObj = await _nlcsService.GetObjectById("ZZ", item.Id);
            if (dsObj != null)
            {
                // The dialog works on a duplicate and its result is ignored, so nothing viewed
                // here is saved.
                var newObj = _customLibraryService.Duplicate(dsObj, Type);
                if (newObj != null)
                {
                    var enableForSymbol = _symbolMainGroups.Contains(newObj.MainGroup);
                    var enableForHatchings = _hatchingMainGroups.Contains(newObj.MainGroup);
                    var vm = _viewModelFactory.CreateCustomLibraryObjectViewModel(_nlcsService, newObj, false, true, enableForSymbol, enableForHatchings);
                    _dialogManager.OpenDialog_EditCustomLibraryObject(vm);
                }
            }
        }
        #endregion commands

        #region Cut and copy

        protected override async Task Copy(INlcsItemViewModel item)
        {
            // Copy accepts both library and custom items, whereas Cut below reads only the custom
            // library, so a library item cannot be cut.
            var copied = item.IsCustom ? _customLibraryService.GetById(item.Id) : await _nlcsService.GetObjectById(item.MainGroupKey, item.Id);
            if (copied != null)
            {
                _copiedObject = copied;
                _cutObject = null;
                NlcsItemGroupViewModel.UpdateClipBoard(_copiedObject);
            }
            else
                ShowError_CutOrCopyItemNotFound();
        }

        protected override void Cut(INlcsItemViewModel item)
        {
            var cut = _customLibraryService.GetById(item.Id);
            if (cut != null)
            {
                _copiedObject = null;
                _cutObject = cut;
                NlcsItemGroupViewModel.UpdateClipBoard(_cutObject);
            }
            else
                ShowError_CutOrCopyItemNotFound();
        }

        protected override async Task Paste(INlcsItemGroupViewModel newGroup)
        {
            // The target parent is resolved the same way as in the other commands and is passed to
            // Paste as is, even when the lookup returned null.
            var newParent = newGroup.Parent.IsCustom ? _customLibraryService.GetById(newGroup.Parent.Id) : await _nlcsService.GetObjectById(newGroup.Parent.MainGroupKey, newGroup.Parent.Id);
            if (_copiedObject != null)
            {
                // A copy is pasted with the final flag false; the cut object below passes true.
                _customLibraryService.Paste(_copiedObject, newParent, Type, newGroup.Parent.MainGroupKey, false);
            }
            else if (_cutObject != null) // A cut object is a custom library object
            {
                // The group holding the cut item is found by id before pasting, so that afterwards
                // it can be refreshed and ClearLastItem can run for the cut object's ParentId.
                var pastedInOldGroup = ItemGroups.FirstOrDefault(itemGroup => itemGroup.Items.Any(x => x.Id == _cutObject.Id));
                _customLibraryService.Paste(_cutObject, newParent, Type, newGroup.Parent.MainGroupKey, true);

                if (pastedInOldGroup != null)
                {
                    await pastedInOldGroup.Refresh();
                    await ClearLastItem(_cutObject.ParentId);
                }
            }
            else
            {
                // With an empty clipboard, an error is shown and the target group is not
                // refreshed.
                ShowError_NoItemToPaste();
                return;
            }

            // The target group is refreshed after either kind of paste.
            await newGroup.Refresh();
        }
        #endregion cut and copy
        #endregion items
    }
}
