/*
 * Stores the last chosen NLCS options, favourites, recently used items and two insert-on-selection
 * switches. Most setters call RequestSave, which raises SaveRequested and drops any edit snapshot.
 * The text, dimension and multileader option properties are plain auto-properties that do not call
 * it. RevertChanges restores exactly that plain group from the OpenEdit snapshot, because changing
 * any saving property has already cleared the snapshot. CreateDefault sets three selection enums
 * but does not call Initialize.
 */
using Newtonsoft.Json;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings.Models;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class NlcsSettings : SettingsBase
    {
        // Constructors
        public NlcsSettings()
        {
            RecentlyUsed_Hatchings = new List<NlcsItem>();
            RecentlyUsed_Layers = new List<NlcsItem>();
            RecentlyUsed_Symbols = new List<NlcsItem>();

            Favourites_Layers = new List<NlcsItem>();
            Favourites_Symbols = new List<NlcsItem>();
            Favourites_Hatchings = new List<NlcsItem>();
        }

        // Properties - Last selected options
        public NlcsStatus StatusLastSelected { get { return _statusLastSelected; } set { _statusLastSelected = value; RequestSave(); } }
        /// <summary>
        /// Like StatusLastSelected, each of these setters stores the value and calls RequestSave.
        /// Assigning even an unchanged value raises SaveRequested and discards an open edit
        /// snapshot.
        /// </summary>
        public NlcsDiscipline DisciplineLastSelected { get { return _disciplineLastSelected; } set { _disciplineLastSelected = value; RequestSave(); } }
        public NlcsAspect AspectLastSelected { get { return _aspectLastSelected; } set { _aspectLastSelected = value; RequestSave(); } }
        /// <summary>
        /// These keep whole NlcsItem objects, so reading them back from JSON relies on NlcsItem's
        /// JSON constructor.
        /// </summary>
        public NlcsItem LayerLastSelected { get { return _layerLastSelected; } set { _layerLastSelected = value; RequestSave(); } }
        public NlcsItem SymbolLastSelected { get { return _symbolLastSelected; } set { _symbolLastSelected = value; RequestSave(); } }
        public NlcsItem HatchingLastSelected { get { return _hatchingLastSelected; } set { _hatchingLastSelected = value; RequestSave(); } }
        public string TextMainGroupLastSelected { get { return _textMainGroupLastSelected; } set { _textMainGroupLastSelected = value; RequestSave(); } }
        public string DimensionMainGroupLastSelected { get { return _dimensionMainGroupLastSelected; } set { _dimensionMainGroupLastSelected = value; RequestSave(); } }
        public string MultileaderMainGroupLastSelected { get { return _multileaderMainGroupLastSelected; } set { _multileaderMainGroupLastSelected = value; RequestSave(); } }

        /// <summary>
        /// These option values are plain auto-properties. Changing them neither requests a save nor
        /// clears the snapshot, which is why RevertChanges can restore them.
        /// </summary>
        public bool LastSelected_TextOptions_Italic { get; set; }
        public string LastSelected_TextOptions_Font { get; set; }
        public bool LastSelected_DimensionOptions_Italic { get; set; }
        public string LastSelected_DimensionOptions_Font { get; set; }
        public bool LastSelected_DimensionOptions_LeadingLines { get; set; }
        /// <summary>
        /// The decimal counts are plain ints, and this class does not check their range.
        /// </summary>
        public int LastSelected_DimensionOptions_DecimalsLinear { get; set; }
        public int LastSelected_DimensionOptions_DecimalsAngle { get; set; }
        public NlcsDimensionArrow LastSelected_DimensionOptions_Arrow { get; set; }
        public bool LastSelected_MultileaderOptions_Italic { get; set; }
        public string LastSelected_MultileaderOptions_Font { get; set; }
        public NlcsMultileaderArrow LastSelected_MultileaderOptions_Arrow { get; set; }

        // Properties - Favourites & recently used
        public IEnumerable<NlcsItem> Favourites_Layers { get { return _favourites_Layers; } set { _favourites_Layers = value; RequestSave(); } }
        /// <summary>
        /// Only reassigning a whole sequence calls RequestSave. Adding to or removing from a list
        /// held here goes through no setter and requests nothing.
        /// </summary>
        public IEnumerable<NlcsItem> Favourites_Symbols { get { return _favourites_Symbols; } set { _favourites_Symbols = value; RequestSave(); } }
        public IEnumerable<NlcsItem> Favourites_Hatchings { get { return _favourites_Hatchings; } set { _favourites_Hatchings = value; RequestSave(); } }
        public IEnumerable<NlcsItem> RecentlyUsed_Layers { get { return _recentlyUsed_Layers; } set { _recentlyUsed_Layers = value; RequestSave(); } }
        public IEnumerable<NlcsItem> RecentlyUsed_Symbols { get { return _recentlyUsed_Symbols; } set { _recentlyUsed_Symbols = value; RequestSave(); } }
        public IEnumerable<NlcsItem> RecentlyUsed_Hatchings { get { return _recentlyUsed_Hatchings; } set { _recentlyUsed_Hatchings = value; RequestSave(); } }

        // Properties - Other
        public bool InsertSymbolOnSelection { get { return _insertSymbolOnSelection; } set { _insertSymbolOnSelection = value; RequestSave(); } }
        public bool InsertHatchingOnSelection { get { return _insertHatchingOnSelection; } set { _insertHatchingOnSelection = value; RequestSave(); } }
        
        // Fields - Last selected options
        private NlcsStatus _statusLastSelected;
        private NlcsDiscipline _disciplineLastSelected;
        private NlcsAspect _aspectLastSelected;
        private NlcsItem _layerLastSelected;
        private NlcsItem _symbolLastSelected;
        private NlcsItem _hatchingLastSelected;
        private string _textMainGroupLastSelected;
        private string _dimensionMainGroupLastSelected;
        private string _multileaderMainGroupLastSelected;
        
        // Fields - Favourites
        private IEnumerable<NlcsItem> _favourites_Layers;
        private IEnumerable<NlcsItem> _favourites_Symbols;
        private IEnumerable<NlcsItem> _favourites_Hatchings;

        // Fields - Recently used
        private IEnumerable<NlcsItem> _recentlyUsed_Layers;
        private IEnumerable<NlcsItem> _recentlyUsed_Symbols;
        private IEnumerable<NlcsItem> _recentlyUsed_Hatchings;
        
        // Fields - Other
        private bool _insertSymbolOnSelection;
        private bool _insertHatchingOnSelection;

        // Methods
        public static NlcsSettings CreateDefault()
        {
            // Setting the three enums goes through the saving setters, but the new object has no
            // SaveRequested handler yet, so nothing fires. Initialize is not called, so
            // _hasInitialized stays false.
            var defaultSettings = new NlcsSettings();

            defaultSettings.StatusLastSelected = NlcsStatus.N;
            defaultSettings.DisciplineLastSelected = NlcsDiscipline.BH;
            defaultSettings.AspectLastSelected = NlcsAspect.Top;

            return defaultSettings;
        }

        public override void RevertChanges()
        {
            // OpenEdit sets the snapshot, and RequestSave or base.RevertChanges clears it. It is
            // null when no edit is open or when any saving property has changed since; in that
            // case nothing is restored.
            var copy = _copy as NlcsSettings;

            if (copy != null)
            {
                // Text properties
                LastSelected_TextOptions_Italic = copy.LastSelected_TextOptions_Italic;
                LastSelected_TextOptions_Font = copy.LastSelected_TextOptions_Font;

                // Dimension properties
                LastSelected_DimensionOptions_Italic = copy.LastSelected_DimensionOptions_Italic;
                LastSelected_DimensionOptions_Font = copy.LastSelected_DimensionOptions_Font;
                LastSelected_DimensionOptions_LeadingLines = copy.LastSelected_DimensionOptions_LeadingLines;
                LastSelected_DimensionOptions_DecimalsLinear = copy.LastSelected_DimensionOptions_DecimalsLinear;
                LastSelected_DimensionOptions_DecimalsAngle = copy.LastSelected_DimensionOptions_DecimalsAngle;

                LastSelected_DimensionOptions_Arrow = copy.LastSelected_DimensionOptions_Arrow;

                // Multileader properties
                LastSelected_MultileaderOptions_Italic = copy.LastSelected_MultileaderOptions_Italic;
                LastSelected_MultileaderOptions_Font = copy.LastSelected_MultileaderOptions_Font;

                LastSelected_MultileaderOptions_Arrow = copy.LastSelected_MultileaderOptions_Arrow;
            }

            // The base method clears the snapshot, so a second RevertChanges call restores
            // nothing.
            base.RevertChanges();
        }
    }
}
