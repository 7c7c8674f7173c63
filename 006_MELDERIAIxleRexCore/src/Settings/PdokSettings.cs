/*
 * Keeps PDOK choices: previous theme selections, NAP offsets, the aerial photo version, per-source
 * overrides, text height overrides and panel states. The collection getters create an empty list
 * on first read and the text height getters fall back to T18, so readers never see null there.
 * Initialize runs once, guarded by _hasInitialized, and fills defaults through setters, several of
 * which call RequestSave. RevertChanges restores only the properties whose setters skip
 * RequestSave.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class PdokSettings : SettingsBase
    {
        public PdokSettings() { }

        /// <summary>
        /// Reading a null list creates and stores an empty List&lt;string&gt; without calling
        /// RequestSave. Only assigning through the setter requests a save.
        /// </summary>
        public IEnumerable<string> BgtThemesPreviousSelection { get { if (_bgtThemesPreviousSelection == null) { _bgtThemesPreviousSelection = new List<string>(); } return _bgtThemesPreviousSelection; } set { _bgtThemesPreviousSelection = value; RequestSave(); } }
        public IEnumerable<string> BrkThemesPreviousSelection { get { if (_brkThemesPreviousSelection == null) { _brkThemesPreviousSelection = new List<string>(); } return _brkThemesPreviousSelection; } set { _brkThemesPreviousSelection = value; RequestSave(); } }
        public IEnumerable<string> GwswThemesPreviousSelection { get { if (_gwswThemesPreviousSelection == null) { _gwswThemesPreviousSelection = new List<string>(); } return _gwswThemesPreviousSelection; } set { _gwswThemesPreviousSelection = value; RequestSave(); } }

        /// <summary>
        /// These are stored as uint, so negative offsets cannot be held. Initialize treats zero as
        /// unset.
        /// </summary>
        public uint NapDeltaX { get { return _napDeltaX; } set { _napDeltaX = value; RequestSave(); } }
        public uint NapDeltaY { get { return _napDeltaY; } set { _napDeltaY = value; RequestSave(); } }
        public AerialPhotoVersion? AerialPhotoYearLastSelected { get { return _aerialPhotoYearLastSelected; } set { _aerialPhotoYearLastSelected = value; RequestSave(); } }

        /// <summary>
        /// Unlike the theme selections, these setters do not call RequestSave. Edits therefore
        /// leave the snapshot intact, and RevertChanges can put the earlier reference back.
        /// </summary>
        public IEnumerable<PdokOverride> BgtOverrides { get { if (_bgtOverrides == null) { _bgtOverrides = new List<PdokOverride>(); } return _bgtOverrides; } set { _bgtOverrides = value; } }
        public IEnumerable<PdokOverride> BrkOverrides { get { if (_brkOverrides == null) { _brkOverrides = new List<PdokOverride>(); } return _brkOverrides; } set { _brkOverrides = value; } }

        /// <summary>
        /// A null field reads as T18; for example, a fresh object reports T18 for all three heights
        /// before Initialize runs. The properties are virtual and can be overridden.
        /// </summary>
        public virtual TextHeight? TextHeightOverrideAnnotations { get { return _textHeightOverrideAnnotations ?? TextHeight.T18; } set { _textHeightOverrideAnnotations = value; } }
        public virtual TextHeight? TextHeightOverrideStreetnames { get { return _textHeightOverrideStreetnames ?? TextHeight.T18; } set { _textHeightOverrideStreetnames = value; } }
        public virtual TextHeight? TextHeightOverrideBuildingnumber { get { return _textHeightOverrideBuildingnumber ?? TextHeight.T18; } set { _textHeightOverrideBuildingnumber = value; } }

        /// <summary>
        /// These are plain flags with no save request, and RevertChanges restores them together
        /// with the overrides.
        /// </summary>
        public bool EditMappings_IsBgtSelected { get; set; }
        public bool EditMappings_IsBrkSelected { get; set; }

        // Settings should be savable in between sessions
        public bool? OpenExpander_PdokTopography { get { return _openExpander_PdokTopography; } set { _openExpander_PdokTopography = value; RequestSave(); } }
        // Settings should be savable in between sessions
        public bool? OpenExpander_NapOptions { get { return _openExpander_NapOptions; } set { _openExpander_NapOptions = value; RequestSave(); } }
        // Settings should be savable in between sessions
        public bool? UseGroundLevel { get { return _useGroundLevel; } set { _useGroundLevel = value; RequestSave(); } }
        // Settings should be savable in between sessions
        public int? TesselationTransparency { get { return _tesselationTransparency ?? default; } set { _tesselationTransparency = value; RequestSave(); } }

        private IEnumerable<string> _bgtThemesPreviousSelection;
        private IEnumerable<string> _brkThemesPreviousSelection;
        private IEnumerable<string> _gwswThemesPreviousSelection;
        private uint _napDeltaX;
        private uint _napDeltaY;
        private IEnumerable<PdokOverride> _bgtOverrides;
        private IEnumerable<PdokOverride> _brkOverrides;
        private TextHeight? _textHeightOverrideAnnotations;
        private TextHeight? _textHeightOverrideStreetnames;
        private TextHeight? _textHeightOverrideBuildingnumber;
        private bool? _openExpander_PdokTopography;
        private bool? _openExpander_NapOptions;
        private bool? _useGroundLevel;
        private int? _tesselationTransparency;
        private AerialPhotoVersion? _aerialPhotoYearLastSelected;

        public static PdokSettings CreateDefault()
        {
            var defaultSettings = new PdokSettings();
            defaultSettings.Initialize();
            return defaultSettings;
        }

        public override void Initialize()
        {
            if (!_hasInitialized)
            {
                // The list getters never return null, so these lines only store the current list
                // again. The setters of the three theme lists still call RequestSave.
                BgtThemesPreviousSelection = BgtThemesPreviousSelection ?? new List<string>();
                BrkThemesPreviousSelection = BrkThemesPreviousSelection ?? new List<string>();
                GwswThemesPreviousSelection = GwswThemesPreviousSelection ?? new List<string>();
                BgtOverrides = BgtOverrides ?? new List<PdokOverride>();
                BrkOverrides = BrkOverrides ?? new List<PdokOverride>();
                TextHeightOverrideAnnotations = TextHeightOverrideAnnotations ?? TextHeight.T18;
                TextHeightOverrideBuildingnumber = TextHeightOverrideBuildingnumber ?? TextHeight.T18;
                TextHeightOverrideStreetnames = TextHeightOverrideStreetnames ?? TextHeight.T18;

                // A stored 0 counts as unset. For example, a loaded NapDeltaX of 0 and NapDeltaY
                // of 5 end as 10 and 5.
                if (NapDeltaX == 0) { NapDeltaX = 10; }
                if (NapDeltaY == 0) { NapDeltaY = 10; }

                // For nullable flags, null means the value was never set. A saved false survives,
                // while a missing value gets the default.
                OpenExpander_PdokTopography = OpenExpander_PdokTopography ?? true;
                OpenExpander_NapOptions = OpenExpander_NapOptions ?? false;

                UseGroundLevel = UseGroundLevel ?? true;

                AerialPhotoYearLastSelected = AerialPhotoYearLastSelected ?? AerialPhotoVersion.Current;

                // This call sits inside the guard, so the flag is set once and later Initialize
                // calls do nothing.
                base.Initialize();
            }
        }

        public override void RevertChanges()
        {
            var copy = _copy as PdokSettings;

            if (copy != null)
            {
                // This restores whatever override objects the snapshot holds. The snapshot's text
                // height getters turn a null field into T18, so in that case T18 is written back.
                BgtOverrides = copy.BgtOverrides;
                BrkOverrides = copy.BrkOverrides;

                EditMappings_IsBgtSelected = copy.EditMappings_IsBgtSelected;
                EditMappings_IsBrkSelected = copy.EditMappings_IsBrkSelected;

                TextHeightOverrideAnnotations = copy.TextHeightOverrideAnnotations;
                TextHeightOverrideBuildingnumber = copy.TextHeightOverrideBuildingnumber;
                TextHeightOverrideStreetnames = copy.TextHeightOverrideStreetnames;
            }

            base.RevertChanges();
        }
    }
}
