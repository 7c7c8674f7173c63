/*
 * Builds the KLIC mapping list for the settings screen and writes it back on SaveChanges. The
 * service's default mappings are merged with the colours and line weights stored in KlicSettings.
 * The constructor is private, so the async Create is the way to get an instance: it awaits the
 * mapping service and then builds the view models. A separate list of default view models is kept
 * for the reset commands, which look up entries by Description.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Klic
{
    public class KlicMappingsViewModel : ViewModelBase, IKlicMappingsViewModel
    {
        #region Properties

        private readonly KlicSettings _klicSettings;
        /// <summary>
        /// Default view models, built before any saved settings are applied. This is null when the
        /// service returned no mappings.
        /// </summary>
        private IEnumerable<IKlicMappingViewModel> _defaultMappings;
        public ICommand CommandResetAll { get; set; }
        public ICommand CommandReset { get; set; }

        private List<IKlicMappingViewModel> _mappings;
        public List<IKlicMappingViewModel> Mappings
        {
            get => _mappings;
            private set
            {
                _mappings = value; 
                NotifyPropertiesChanged(nameof(Mappings));
            }
        }

        #endregion Properties

        #region Constructors
        
        private KlicMappingsViewModel(List<IKlicMappingViewModel> mappings, KlicSettings klicSettings)
        {
            Mappings = mappings;
            _klicSettings = klicSettings;
            CommandResetAll = new RelayCommand(_ => ResetAll(), actionName: "Settings - KLIC - Reset alle mappings");
            CommandReset = new RelayCommand(o => Reset((IKlicMappingViewModel)o), actionName: "Settings - KLIC - Reset mapping");
        }

        public static async Task<KlicMappingsViewModel> Create(IDocumentManager documentManager, IViewModelFactory viewModelFactory, IMappingService mappingService, KlicSettings settings)
        {
            var mappingsList = new List<IKlicMappingViewModel>();
            IEnumerable<IKlicMappingViewModel> defaultMappings = null;

            var mappings = await mappingService.GetKlicMappings();
            if (mappings != null)
            {
                // ToList builds the defaults now. A lazy Select would only run when first
                // enumerated, after the loop below has overwritten colour and line weight on these
                // same mapping objects.
                defaultMappings =  mappings.Select(x => viewModelFactory.CreateKlicMappingViewModel(x, false)).ToList();

                if (settings.LayerMappings != null)
                {
                    foreach (var mapping in mappings)
                    {
                        // Saved entries are matched by Key, and only the first match counts if a
                        // key appears twice.
                        var savedMapping = settings.LayerMappings.FirstOrDefault(x => x.Key == mapping.Key);
                        var isModified = false;
                        if (savedMapping != null)
                        {
                            // A null default colour always counts as different, so a saved colour
                            // replaces it and the mapping is flagged as modified.
                            if (mapping.Color?.Equals(savedMapping.Color) != true)
                            {
                                mapping.Color = savedMapping.Color;
                                isModified = true;
                            }
                            if (mapping.LineWeight !=  savedMapping.LineWeight)
                            {
                                mapping.LineWeight = savedMapping.LineWeight;
                                isModified = true;
                            }
                        }
                        // A mapping with no saved entry, or whose saved values equal the defaults,
                        // is created unmodified.
                        mappingsList.Add(viewModelFactory.CreateKlicMappingViewModel(mapping, isModified));
                    }
                }
                else
                {
                    // Without saved settings, the list holds the very same instances as
                    // _defaultMappings, so edits made on screen also change the entries Reset
                    // reads from.
                    mappingsList = defaultMappings.ToList();
                }
            }

            // The object initializer sets _defaultMappings after the constructor runs. If the
            // service returned null, the list is empty and the defaults stay null.
            return new KlicMappingsViewModel(mappingsList, settings)
            {
                _defaultMappings = defaultMappings,
            };
        }

        #endregion Constructors

        #region public methods

        public void SaveChanges()
        {
            // Assigns a lazy Select, so each ConvertToMapping runs only when the settings are
            // enumerated and reflects the view models at that moment.
            _klicSettings.LayerMappings = Mappings.Select(x => x.ConvertToMapping());
        }

        #endregion public methods

        #region private methods

        private void ResetAll()
        {
            // Resets each mapping in place instead of sharing the default instances, so later
            // edits leave the defaults untouched.
            Mappings.ForEach(Reset);
        }

        /// <summary>
        /// Restores colour and line weight from the default with the same Description. IsModified
        /// is cleared last because both setters set it to true. A mapping with no matching default
        /// stays as it is.
        /// </summary>
        private void Reset(IKlicMappingViewModel mapping)
        {
            var defaultMapping = _defaultMappings.FirstOrDefault(x => x.Description == mapping.Description);
            if (defaultMapping != null)
            {
                mapping.Color = defaultMapping.Color;
                mapping.LineWeight = defaultMapping.LineWeight;
                mapping.IsModified = false;
            }
        }

        #endregion private methods
    }
}
