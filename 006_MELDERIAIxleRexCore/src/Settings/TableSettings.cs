/*
 * Holds table drawing options: colours and text heights for the title, header and data rows,
 * selection modes, column scales, and whether quantities and legend counts are shown. Initialize
 * runs once and gives every unset value a fixed default, reading null colours, null flags and zero
 * scales as unset. The selection mode and show flags request a save when set; colours, heights and
 * scales do not, and RevertChanges restores exactly those.
 */
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class TableSettings : SettingsBase
    {
        // Constructor required for deserialisation of this type
        [JsonConstructor]
        public TableSettings(EntityColor titleColor, EntityColor headerColor, EntityColor dataColor, TextHeight titleTextHeight, TextHeight headerTextHeight, TextHeight dataTextHeight)
        {
            // Json.NET passes concrete EntityColor values for the interface-typed colour
            // properties through this constructor. It sets the remaining properties through their
            // setters afterwards.
            TitleColor = titleColor;
            HeaderColor = headerColor;
            DataColor = dataColor;
            TitleTextHeight = titleTextHeight;
            HeaderTextHeight = headerTextHeight;
            DataTextHeight = dataTextHeight;
        }

        public IEntityColor TitleColor { get; set; }
        public IEntityColor HeaderColor { get; set; }
        public IEntityColor DataColor { get; set; }
        public TextHeight TitleTextHeight {get;set;}
        public TextHeight HeaderTextHeight {get;set;}
        public TextHeight DataTextHeight {get;set;}
        /// <summary>
        /// Both setters call RequestSave, so changing a selection mode clears any edit snapshot.
        /// </summary>
        public bool SelectionModeAll { get { return _selectionModeAll; } set { _selectionModeAll = value; RequestSave(); } }
        public bool SelectionModeElements { get { return _selectionModeElements; } set { _selectionModeElements = value; RequestSave(); } }
        /// <summary>
        /// Zero counts as unset: Initialize replaces a 0 with its default, so a stored 0 does not
        /// survive loading.
        /// </summary>
        public int ColumnScale_Preview { get; set; }
        public int ColumnScale_Description { get; set; }
        public int ColumnScale_Count { get; set; }
        public int ColumnScale_Length { get; set; }
        public int ColumnScale_Area { get; set; }
        public bool? Quantities_ShowArea { get { return _quantities_ShowArea; } set { _quantities_ShowArea = value; RequestSave(); } }
        public bool? Quantities_ShowCount { get { return _quantities_ShowCount; } set { _quantities_ShowCount = value; RequestSave(); } }
        public bool? Quantities_ShowLength { get { return _quantities_ShowLength; } set { _quantities_ShowLength = value; RequestSave(); } }
        public bool? Legend_ShowCount { get { return _legend_ShowCount; } set { _legend_ShowCount = value; RequestSave(); } }

        // Settings should be savable in between sessions
        private bool? _quantities_ShowArea;
        // Settings should be savable in between sessions
        private bool? _quantities_ShowCount;
        // Settings should be savable in between sessions
        private bool? _quantities_ShowLength;
        // Settings should be savable in between sessions
        private bool? _legend_ShowCount;
        private bool _selectionModeAll;
        private bool _selectionModeElements;

        public TableSettings()
        {
        }
        public static TableSettings CreateDefault()
        {
            var defaultSettings = new TableSettings();
            defaultSettings.SelectionModeAll = true;
            defaultSettings.SelectionModeElements = false;
            defaultSettings.Initialize();
            return defaultSettings;
        }

        public override void Initialize()
        {
            if (!_hasInitialized)
            {
                // A null colour resets both that row's colour and its text height. A loaded row
                // that has a colour keeps its stored height, even if that height is the enum
                // default; a row without one gets T50, T25 or T18.
                if (TitleColor == null) { TitleTextHeight = TextHeight.T50; TitleColor = new EntityColor((short)130, 0, 0, 0, false); }
                if (HeaderColor == null) { HeaderTextHeight = TextHeight.T25; HeaderColor = new EntityColor((short)7, 0, 0, 0, false); }
                if (DataColor == null) { DataTextHeight = TextHeight.T18; DataColor = new EntityColor((short)10, 0, 0, 0, false); }

                // Null means the flag was never chosen, so each one defaults to true while a saved
                // false is kept. Each assignment calls RequestSave.
                Quantities_ShowArea = Quantities_ShowArea ?? true;
                Quantities_ShowCount = Quantities_ShowCount ?? true;
                Quantities_ShowLength = Quantities_ShowLength ?? true;

                Legend_ShowCount = Legend_ShowCount ?? true;

                // For example, a fresh object has every scale at 0 and ends with Area 2, Length 2,
                // Description 4, Count 1 and Preview 2. Any nonzero stored value is kept.
                if (ColumnScale_Area == default(int)) { ColumnScale_Area = 2; }
                if (ColumnScale_Length == default(int)) { ColumnScale_Length = 2; }
                if (ColumnScale_Description == default(int)) { ColumnScale_Description = 4; }
                if (ColumnScale_Count == default(int)) { ColumnScale_Count = 1; }
                if (ColumnScale_Preview == default(int)) { ColumnScale_Preview = 2; }

                base.Initialize();
            }
        }

        public override void RevertChanges()
        {
            var copy = _copy as TableSettings;

            if (copy != null)
            {
                // The selection modes and show flags are not restored, because setting any of them
                // has already cleared the snapshot.
                TitleColor = copy.TitleColor;
                HeaderColor = copy.HeaderColor;
                DataColor = copy.DataColor;

                TitleTextHeight = copy.TitleTextHeight;
                HeaderTextHeight = copy.HeaderTextHeight;
                DataTextHeight = copy.DataTextHeight;

                ColumnScale_Area = copy.ColumnScale_Area;
                ColumnScale_Count = copy.ColumnScale_Count;
                ColumnScale_Description = copy.ColumnScale_Description;
                ColumnScale_Length = copy.ColumnScale_Length;
                ColumnScale_Preview = copy.ColumnScale_Preview;
            }

            base.RevertChanges();
        }
    }
}
