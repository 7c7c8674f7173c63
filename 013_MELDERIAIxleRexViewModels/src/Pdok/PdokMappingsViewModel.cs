/*
 * Lets the user edit per-mapping style overrides (line color, fill color, line type, line weight)
 * for either BGT theme mappings or BRK mappings, and stores them in PdokSettings. Create builds
 * the instance and awaits Initialize, which loads the BGT themes and, if BRK is already selected,
 * the BRK mappings. Changing the tab flags or the theme starts LoadMappings in the background.
 * LoadMappings first merges the modified, valid edits of the shown list into the settings, then
 * rebuilds edit view models from the mapping service, pairing each mapping with its stored
 * override by Id. The reset commands clear stored overrides and rebuild the list without saving
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Extensions;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class PdokMappingsViewModel : ViewModelBase, IPdokMappingsViewModel
    {
        #region Fields

        private readonly IDocumentManager _documentManager;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IMappingService _mappingService;
        private readonly IDialogManager _dialogManager;
        private readonly PdokSettings _pdokSettings;
        /// <summary>
        /// Initial and maximum count are both 1, so only one LoadMappings body runs at a time; it
        /// is released in a finally block so a failing load does not block later ones.
        /// </summary>
        private readonly SemaphoreSlim _loadLock = new SemaphoreSlim(1, 1);
        
        private IEnumerable<IEditBgtMappingViewModel> _bgtMappings;
        private IEnumerable<IEditBrkMappingViewModel> _brkMappings;
        private IPdokTheme _selectedTheme;
        /// <summary>
        /// Only set by BGT loads, from the identifying field names of the loaded mappings; BRK
        /// loads leave the last BGT value in place.
        /// </summary>
        private IDictionary<string, bool> _showColumns;
        private IEnumerable<IPdokTheme> _bgtThemes;

        #endregion

        #region Constructors

        /// <summary>
        /// Private so instances come only from Create, which awaits Initialize before handing the
        /// view model out.
        /// </summary>
        private PdokMappingsViewModel(IDocumentManager documentManager, IViewModelFactory viewModelFactory,
            IMappingService mappingService, IDialogManager dialogManager, PdokSettings pdokSettings)
        {
            _documentManager = documentManager;
            _viewModelFactory = viewModelFactory;
            _mappingService = mappingService;
            _dialogManager = dialogManager;
            _pdokSettings = pdokSettings;

            // Define commands
            CommandResetOverrides = new RelayCommand(
                async _ => await ResetOverrides(), null, "Settings - PDOK - Reset alle mappings", CreateTelemetryDefinitions());
            // The command parameter is cast directly, so anything that is not an
            // IEditMappingViewModel throws InvalidCastException.
            CommandRemoveOverride = new RelayCommand(
                o => RemoveOverride((IEditMappingViewModel) o), null, "Settings - PDOK - Reset mapping", CreateTelemetryDefinitions());
        }

        #endregion

        #region Commands

        public ICommand CommandResetOverrides { get; set; }

        public ICommand CommandRemoveOverride { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// A list that is null (not loaded yet) or empty counts as valid, so this is true before
        /// any load.
        /// </summary>
        public bool AreAllValid => 
            (BrkMappings == null || BrkMappings.All(x => x.IsValid)) &&
            (BgtMappings == null || BgtMappings.All(x => x.IsValid));

        public bool IsBgtSelected
        {
            get => _pdokSettings.EditMappings_IsBgtSelected;
            set
            {
                // Written straight into PdokSettings, so the selection lives in the settings
                // object rather than in this view model; ShowBgtMappings and EnableResetAllBgt are
                // notified because they are derived from this flag.
                _pdokSettings.EditMappings_IsBgtSelected = value;
                NotifyPropertiesChanged(nameof(IsBgtSelected), nameof(ShowBgtMappings), nameof(EnableResetAllBgt));
                
                // Reloads only when a theme with a non-empty key is chosen, because
                // LoadBgtMappings passes SelectedTheme.Key to the mapping service.
                if (value && SelectedTheme != null && !string.IsNullOrEmpty(SelectedTheme.Key))
                {
                    // The reload runs off the calling thread and is not awaited, so the property
                    // setter returns before the mappings are replaced; LoadMappings runs the
                    // reloads one at a time.
                    Task.Run(async () => await LoadMappings());
                }
            }
        }

        public bool IsBrkSelected
        {
            get => _pdokSettings.EditMappings_IsBrkSelected;
            set
            {
                // Unlike the BGT flag, this reloads on every true assignment and notifies only
                // itself.
                _pdokSettings.EditMappings_IsBrkSelected = value;
                NotifyPropertiesChanged(nameof(IsBrkSelected));
                
                if (value)
                {
                    Task.Run(async () => await LoadMappings());
                }
            }
        }

        public IEnumerable<IPdokTheme> BgtThemes
        {
            get => _bgtThemes;
            // OrderBy is deferred, so the stored sequence is sorted again on each enumeration; a
            // null value makes OrderBy throw ArgumentNullException.
            set { _bgtThemes = value.OrderBy(x => x.DisplayName); NotifyPropertiesChanged(nameof(BgtThemes)); }
        }

        public bool EnableResetAllBgt => IsBgtSelected && SelectedTheme != null;

        public IPdokTheme SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                _selectedTheme = value;
                // The reload is started on any assignment and is not awaited, so the change
                // notifications below are raised before the new mappings arrive.
                Task.Run(async () => await LoadMappings());
                NotifyPropertiesChanged(nameof(SelectedTheme), nameof(ShowBgtMappings), nameof(EnableResetAllBgt));
            }
        }

        public bool ShowBgtMappings => IsBgtSelected && SelectedTheme != null;

        public IEnumerable<IEditBgtMappingViewModel> BgtMappings
        {
            get => _bgtMappings;
            set { _bgtMappings = value; NotifyPropertiesChanged(nameof(BgtMappings)); }
        }

        public IEnumerable<IEditBrkMappingViewModel> BrkMappings
        {
            get => _brkMappings;
            set { _brkMappings = value; NotifyPropertiesChanged(nameof(BrkMappings)); }
        }

        public IDictionary<string, bool> ShowColumns
        {
            get => _showColumns;
            set { _showColumns = value; NotifyPropertiesChanged(nameof(ShowColumns)); }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Once this returns, the themes are loaded and, if the saved settings have BRK selected,
        /// the BRK mappings are too.
        /// </summary>
        public static async Task<PdokMappingsViewModel> Create(IDocumentManager documentManager,
            IViewModelFactory viewModelFactory, IMappingService mappingService, 
            IDialogManager dialogManager, PdokSettings pdokSettings)
        {
            var viewModel = new PdokMappingsViewModel(documentManager, viewModelFactory, mappingService, dialogManager, pdokSettings);
            await viewModel.Initialize();
            return viewModel;
        }

        #endregion
        
        #region Public methods

        public void SaveOverrides()
        {
            // ToList copies the stored overrides into a list the merge can append to; the settings
            // property is then replaced by the merged sequence sorted by Id.
            _pdokSettings.BgtOverrides = SaveOverrides(BgtMappings, _pdokSettings.BgtOverrides.ToList());
            _pdokSettings.BrkOverrides = SaveOverrides(BrkMappings, _pdokSettings.BrkOverrides.ToList());
        }

        #endregion
        
        #region Methods

        private async Task Initialize()
        {
            // BGT mappings are not loaded here because no theme is selected yet.
            BgtThemes = await _mappingService.GetThemes("Bgt");

            if (IsBrkSelected)
            {
                await LoadMappings();
            }
        }

        private async Task LoadMappings()
        {
            // Reloads run one at a time, so each one saves the list that the one before it showed
            // and the last one shows the current theme or layer.
            await _loadLock.WaitAsync();
            try
            {
                // Saving before the reload keeps the edits of the list about to be replaced;
                // without it, switching theme or tab would drop them. It also lets the rebuilt
                // view models pick up those overrides from the settings.
                SaveOverrides();

                // BGT wins when both flags are true; when neither is set, only the save happens.
                if (IsBgtSelected)
                {
                    await LoadBgtMappings();
                }
                else if (IsBrkSelected)
                {
                    await LoadBrkMappings();
                }
            }
            finally
            {
                _loadLock.Release();
            }
        }

        private async Task LoadBgtMappings()
        {
            var bgtMappings = await _mappingService.GetBgtMappings(SelectedTheme.Key);

            // A null result leaves the previous BgtMappings and ShowColumns in place.
            if (bgtMappings != null)
            {
                ShowColumns = bgtMappings.GetIdentifyingFieldNames();
                var editBgtMappingViewModels = new List<IEditBgtMappingViewModel>();
                foreach (var mapping in bgtMappings)
                {
                    // The first stored override with a matching Id is used; with no match, null is
                    // passed to the factory.
                    var pdokOverride = _pdokSettings.BgtOverrides.FirstOrDefault(x => x.Id == mapping.Id);
                    var viewModel = _viewModelFactory.CreateEditBgtMappingViewModel(mapping, pdokOverride);
                    // Subscribed so line-type validity changes on any row raise AreAllValid again.
                    viewModel.PropertyChanged += NotifyValidationChanged;
                    editBgtMappingViewModels.Add(viewModel);
                }
                BgtMappings = editBgtMappingViewModels;
            }
        }

        private async Task LoadBrkMappings()
        {
            var brkMappings = await _mappingService.GetBrkMappings();
            
            if (brkMappings != null)
            {
                var editBrkMappingViewModels = new List<IEditBrkMappingViewModel>();
                foreach (var mapping in brkMappings)
                {
                    var pdokOverride = _pdokSettings.BrkOverrides.FirstOrDefault(x => x.Id == mapping.Id);
                    var viewModel = _viewModelFactory.CreateEditBrkMappingViewModel(mapping, pdokOverride);
                    viewModel.PropertyChanged += NotifyValidationChanged;
                    editBrkMappingViewModels.Add(viewModel);
                }
                BrkMappings = editBrkMappingViewModels;
            }
        }

        /// <summary>
        /// Merges the modified, valid edits into the stored overrides, for example: stored Ids
        /// {1,3}, edited Ids {3,5} → 3 updated in place, 5 appended, result ordered 1,3,5. On
        /// update only the four style fields are copied, so other stored fields are kept.
        /// Unmodified or invalid edits are ignored, and null mappings just return the stored list
        /// reordered.
        /// </summary>
        private IEnumerable<PdokOverride> SaveOverrides(IEnumerable<IEditMappingViewModel> mappings, List<PdokOverride> existingOverrides)
        {
            if (mappings != null)
            {
                var changedMappings = mappings.Where(x => x.IsModified && x.IsValid)
                                              .Select(x => x.ConvertToDataModel());
                
                foreach (var currentOverride in changedMappings)
                {
                    var pdokOverride = existingOverrides.FirstOrDefault(x => x.Id == currentOverride.Id);
                    if (pdokOverride != null)
                    {
                        pdokOverride.LineColor = currentOverride.LineColor;
                        pdokOverride.FillColor = currentOverride.FillColor;
                        pdokOverride.LineType = currentOverride.LineType;
                        pdokOverride.LineWeight = currentOverride.LineWeight;
                    }
                    else
                    {
                        existingOverrides.Add(currentOverride);
                    }
                }
            }

            return existingOverrides.OrderBy(x => x.Id);
        }

        /// <summary>
        /// The stored override is picked by the view model's interface type; one implementing
        /// neither interface is only reset.
        /// </summary>
        private void RemoveOverride(IEditMappingViewModel editMappingViewModel)
        {
            if (editMappingViewModel is IEditBgtMappingViewModel bgtMapping)
            {
                RemoveBgtOverride(bgtMapping);
            }
            else if (editMappingViewModel is IEditBrkMappingViewModel brkMapping)
            {
                RemoveBrkOverride(brkMapping);
            }

            editMappingViewModel.Reset();
        }

        private void RemoveBgtOverride(IEditBgtMappingViewModel editMappingViewModel)
        {
            var pdokOverride = _pdokSettings.BgtOverrides.FirstOrDefault(x => x.Id == editMappingViewModel.MappingId);
            if (pdokOverride != null)
            {
                // Except yields a distinct set difference, so duplicate equal overrides are also
                // collapsed to one; the result is a deferred query over the previous sequence.
                _pdokSettings.BgtOverrides = _pdokSettings.BgtOverrides.Except(new[] { pdokOverride });
            }
        }

        private void RemoveBrkOverride(IEditBrkMappingViewModel editMappingViewModel)
        {
            var pdokOverride = _pdokSettings.BrkOverrides.FirstOrDefault(x => x.Id == editMappingViewModel.MappingId);
            if (pdokOverride != null)
            {
                _pdokSettings.BrkOverrides = _pdokSettings.BrkOverrides.Except(new[] { pdokOverride });
            }
        }

        /// <summary>
        /// The BRK reset runs whenever BGT is not selected, even if BRK is not selected either.
        /// </summary>
        private async Task ResetOverrides()
        {
            if (IsBgtSelected)
            {
                await ResetBgtOverrides();
            }
            else
            {
                await ResetBrkOverrides();
            }
        }

        private async Task ResetBgtOverrides()
        {
            var resetOverridesViewModel = _viewModelFactory.CreateBgtResetPromptViewModel(SelectedTheme.DisplayName);
            // The choice is read from the prompt view model's ResetAll and ResetCurrent flags once
            // this call returns; with neither set, nothing is changed or reloaded.
            _dialogManager.OpenDialog_BgtResetPrompt(resetOverridesViewModel);

            if (resetOverridesViewModel.ResetAll)
            {
                ResetAllBgtOverrides();
            }
            else if (resetOverridesViewModel.ResetCurrent)
            {
                ResetCategoryBgtOverrides(SelectedTheme.Key);
            }
            else
            {
                return;
            }

            // LoadBgtMappings is called rather than LoadMappings so that SaveOverrides does not
            // write the shown list's modified edits back and undo the reset.
            await LoadBgtMappings();
        }

        private void ResetAllBgtOverrides()
        {
            _pdokSettings.BgtOverrides = new List<PdokOverride>();
        }

        private void ResetCategoryBgtOverrides(string theme)
        {
            // Compares themes case-insensitively through ToUpper, so a stored theme "abc" is
            // removed when the key is "ABC".
            _pdokSettings.BgtOverrides = _pdokSettings.BgtOverrides.Where(x => x.Theme.ToUpper() != theme.ToUpper());
        }

        private async Task ResetBrkOverrides()
        {
            // Clears every BRK override without a prompt, then rebuilds the list directly for the
            // same reason as the BGT reset.
            _pdokSettings.BrkOverrides = new List<PdokOverride>();
            await LoadBrkMappings();
        }

        private void NotifyValidationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only line-type validity changes affect AreAllValid here; every other property change
            // is ignored.
            if (e.PropertyName == "IsLineTypeValid")
            {
                NotifyPropertiesChanged(nameof(AreAllValid));
            }
        }

        private IDictionary<string, Func<object, object>> CreateTelemetryDefinitions()
        {
            return new Dictionary<string, Func<object, object>>
            {
                {"Type", x => IsBgtSelected ? "BGT" : IsBrkSelected ? "BRK" : "Unknown"}
            };
        }

        #endregion
    }
}
