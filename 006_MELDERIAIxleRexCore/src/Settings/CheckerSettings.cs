/*
 * Holds the checker's options as twenty nullable flags. Every property setter stores its value and
 * then calls RequestSave, so each change goes through that call, including each default filled in.
 * CreateDefault builds an empty instance and runs Initialize. Initialize replaces each null flag
 * with a default and keeps values that are already present, such as those read back from JSON. It
 * does this only while _hasInitialized is false, and then hands over to base.Initialize.
 */
namespace MELDERIA.IxleRex.Core.Settings
{
    public class CheckerSettings : SettingsBase
    {
        #region Fields

        /// <summary>
        /// Each field is a bool?, so null can mean "not yet set" and stay distinct from an explicit
        /// false that must survive a reload. The five Include flags in this group default to true.
        /// </summary>
        private bool? _includeLayers;
        private bool? _includeObjects;
        private bool? _includeStyles;
        private bool? _includeDefaults;
        private bool? _includeExternalReferences;

        /// <summary>
        /// Layer group: IncludeCorrectLayers defaults to true and the four FilterLayers flags
        /// default to false.
        /// </summary>
        private bool? _includeCorrectLayers;
        private bool? _filterLayers_IncorrectColor;
        private bool? _filterLayers_IncorrectLineType;
        private bool? _filterLayers_IncorrectLineWeight;
        private bool? _filterLayers_IncorrectLayerName;

        /// <summary>
        /// Object group, built like the layer group: IncludeCorrectObjects defaults to true and the
        /// four FilterObjects flags to false.
        /// </summary>
        private bool? _includeCorrectObjects;
        private bool? _filterObjects_IncorrectColor;
        private bool? _filterObjects_IncorrectLineType;
        private bool? _filterObjects_IncorrectLineWeight;
        private bool? _filterObjects_IncorrectLayer;

        /// <summary>
        /// The style group has a single flag, defaulting to true.
        /// </summary>
        private bool? _includeCorrectStyles;

        /// <summary>
        /// All three repair flags default to true.
        /// </summary>
        private bool? _repair_FixColors;
        private bool? _repair_FixLineTypes;
        private bool? _repair_FixLineWeights;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool? _export_IncludeCorrectItems;

        #endregion

        #region Properties

        /// <summary>
        /// Every property below follows this pattern: store, then RequestSave. There is no check
        /// whether the value changed, so assigning the current value again still calls RequestSave.
        /// </summary>
        public bool? IncludeLayers
        {
            get => _includeLayers;
            set
            {
                _includeLayers = value;
                RequestSave();
            }
        }

        public bool? IncludeObjects
        {
            get => _includeObjects;
            set
            {
                _includeObjects = value;
                RequestSave();
            }
        }

        public bool? IncludeStyles
        {
            get => _includeStyles;
            set
            {
                _includeStyles = value;
                RequestSave();
            }
        }

        public bool? IncludeDefaults
        {
            get => _includeDefaults;
            set
            {
                _includeDefaults = value;
                RequestSave();
            }
        }

        public bool? IncludeExternalReferences
        {
            get => _includeExternalReferences;
            set
            {
                _includeExternalReferences = value;
                RequestSave();
            }
        }

        public bool? IncludeCorrectLayers
        {
            get => _includeCorrectLayers;
            set
            {
                _includeCorrectLayers = value;
                RequestSave();
            }
        }

        public bool? FilterLayers_IncorrectColor
        {
            get => _filterLayers_IncorrectColor;
            set
            {
                _filterLayers_IncorrectColor = value;
                RequestSave();
            }
        }

        public bool? FilterLayers_IncorrectLineType
        {
            get => _filterLayers_IncorrectLineType;
            set
            {
                _filterLayers_IncorrectLineType = value;
                RequestSave();
            }
        }

        public bool? FilterLayers_IncorrectLineWeight
        {
            get => _filterLayers_IncorrectLineWeight;
            set
            {
                _filterLayers_IncorrectLineWeight = value;
                RequestSave();
            }
        }

        public bool? FilterLayers_IncorrectLayerName
        {
            get => _filterLayers_IncorrectLayerName;
            set
            {
                _filterLayers_IncorrectLayerName = value;
                RequestSave();
            }
        }

        public bool? IncludeCorrectObjects
        {
            get => _includeCorrectObjects;
            set
            {
                _includeCorrectObjects = value;
                RequestSave();
            }
        }

        public bool? FilterObjects_IncorrectColor
        {
            get => _filterObjects_IncorrectColor;
            set
            {
                _filterObjects_IncorrectColor = value;
                RequestSave();
            }
        }

        public bool? FilterObjects_IncorrectLineType
        {
            get => _filterObjects_IncorrectLineType;
            set
            {
                _filterObjects_IncorrectLineType = value;
                RequestSave();
            }
        }

        public bool? FilterObjects_IncorrectLineWeight
        {
            get => _filterObjects_IncorrectLineWeight;
            set
            {
                _filterObjects_IncorrectLineWeight = value;
                RequestSave();
            }
        }

        public bool? FilterObjects_IncorrectLayer
        {
            get => _filterObjects_IncorrectLayer;
            set
            {
                _filterObjects_IncorrectLayer = value;
                RequestSave();
            }
        }

        public bool? IncludeCorrectStyles
        {
            get => _includeCorrectStyles;
            set
            {
                _includeCorrectStyles = value;
                RequestSave();
            }
        }

        public bool? Repair_FixColors
        {
            get => _repair_FixColors;
            set
            {
                _repair_FixColors = value;
                RequestSave();
            }
        }

        public bool? Repair_FixLineTypes
        {
            get => _repair_FixLineTypes;
            set
            {
                _repair_FixLineTypes = value;
                RequestSave();
            }
        }

        public bool? Repair_FixLineWeights
        {
            get => _repair_FixLineWeights;
            set
            {
                _repair_FixLineWeights = value;
                RequestSave();
            }
        }

        public bool? Export_IncludeCorrectItems
        {
            get => _export_IncludeCorrectItems;
            set
            {
                _export_IncludeCorrectItems = value;
                RequestSave();
            }
        }
        
        #endregion

        #region Static Methods

        /// <summary>
        /// Calls Initialize on the new instance before returning it. IxleRexSettings later calls
        /// Initialize again on every section it holds.
        /// </summary>
        public static CheckerSettings CreateDefault()
        {
            CheckerSettings settings = new CheckerSettings();

            settings.Initialize();

            return settings;
        }

        #endregion

        #region SettingsBase Implementation

        /// <summary>
        /// Each line keeps a non-null value and only fills nulls, so a partial JSON file keeps its
        /// stored choices and gets defaults for the rest. For example, a stored false for
        /// IncludeStyles stays false, while a missing Repair_FixColors becomes true. All 20
        /// assignments go through the setters, so a first initialization calls RequestSave 20
        /// times.
        /// </summary>
        public override void Initialize()
        {
            // Once _hasInitialized is true, the whole body is skipped, base.Initialize included.
            // This matters because IxleRexSettings calls Initialize again on objects that
            // CreateDefault has already initialized.
            if (!_hasInitialized)
            {
                IncludeLayers = IncludeLayers ?? true;
                IncludeObjects = IncludeObjects ?? true;
                IncludeStyles = IncludeStyles ?? true;
                IncludeDefaults = IncludeDefaults ?? true;
                IncludeExternalReferences = IncludeExternalReferences ?? true;

                IncludeCorrectLayers = IncludeCorrectLayers ?? true;
                FilterLayers_IncorrectColor = FilterLayers_IncorrectColor ?? false;
                FilterLayers_IncorrectLineType = FilterLayers_IncorrectLineType ?? false;
                FilterLayers_IncorrectLineWeight = FilterLayers_IncorrectLineWeight ?? false;
                FilterLayers_IncorrectLayerName = FilterLayers_IncorrectLayerName ?? false;

                IncludeCorrectObjects = IncludeCorrectObjects ?? true;
                FilterObjects_IncorrectColor = FilterObjects_IncorrectColor ?? false;
                FilterObjects_IncorrectLineType = FilterObjects_IncorrectLineType ?? false;
                FilterObjects_IncorrectLineWeight = FilterObjects_IncorrectLineWeight ?? false;
                FilterObjects_IncorrectLayer = FilterObjects_IncorrectLayer ?? false;

                IncludeCorrectStyles = IncludeCorrectStyles ?? true;
                
                Repair_FixColors = Repair_FixColors ?? true;
                Repair_FixLineTypes = Repair_FixLineTypes ?? true;
                Repair_FixLineWeights = Repair_FixLineWeights ?? true;

                Export_IncludeCorrectItems = Export_IncludeCorrectItems ?? true;
                
                // Runs last, after every flag holds a value.
                base.Initialize();
            }
        }

        #endregion
    }
}
