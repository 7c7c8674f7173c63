using System;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using Newtonsoft.Json;

namespace MELDERIA.IxleRex.Core.Settings
{
	/// <summary>
	/// Settings used by 3D Buildings commands
	/// </summary>
	public class Buildings3DSettings : SettingsBase
	{
		public event Action BuildingColorsChanged;

		public Buildings3DSettings(){}

		/// <summary>
		/// Json.NET uses this constructor for deserialization. Colours missing from the JSON stay
		/// null until Initialize assigns the defaults.
		/// </summary>
		[JsonConstructor]
		public Buildings3DSettings(EntityColor roofColor, EntityColor wallColor)
        {
            RoofColor = roofColor;
            WallColor = wallColor;
        }

		/// <summary>
		/// Color of roofs of the 3D Buildings
		/// </summary>
		public IEntityColor RoofColor { get; set; }

		/// <summary>
		/// Color of walls of the 3D Buildings
		/// </summary>
		public IEntityColor WallColor { get; set; }

		private string _buildingLayerName;

		/// <summary>
		/// Name of the layer where we put buildings (the outline)
		/// </summary>
		public string BuildingLayerName
		{
			get => _buildingLayerName;
			set
			{
				_buildingLayerName = value;
				// Every time a layer name is assigned, a save is requested, even when the new
				// value equals the old one.
				RequestSave();
			}
		}

		private string _roofLayerName;

		/// <summary>
		/// Name of the layer where we put the 3 sides of the roof of the building
		/// </summary>
		public string RoofLayerName
		{
			get => _roofLayerName;
			set
			{
				_roofLayerName = value;
				RequestSave();
			}
		}

		private string _wallLayerName;

		/// <summary>
		/// Name of the layer where we put the 4 sides of the wall of the building
		/// </summary>
		public string WallLayerName
		{
			get => _wallLayerName;
			set
			{
				_wallLayerName = value;
				RequestSave();
			}
		}

		public static Buildings3DSettings CreateDefault()
		{
			Buildings3DSettings s = new Buildings3DSettings();
			s.Initialize();
			return s;
		}

		public override void BeforeSave()
        {
            // The event fires only when a copy of the prior settings exists and a colour differs
            // from it. RoofColor and WallColor must not be null here.
            if (_copy is Buildings3DSettings oldSettings)
            {
                /*Check if roof or wall colors were changed*/
                if (!RoofColor.Equals(oldSettings.RoofColor) || !WallColor.Equals(oldSettings.WallColor))
                {
                    /*Invoke BuildingColorsChanged event*/
                    BuildingColorsChanged?.Invoke();
                }
            }

            base.BeforeSave();
        }

        public override void Initialize()
        {
            // The defaults are filled in only for colours that are still null, so values loaded
            // from JSON are kept.
            if (!_hasInitialized)
            {
                RoofColor ??= new EntityColor(1, 0, 0, 0, false);
                WallColor ??= new EntityColor(4, 0, 0, 0, false);

                base.Initialize();
            }
        }

        public override void RevertChanges()
        {
            if (_copy is Buildings3DSettings copySettings)
            {
                // The colours are restored from the copy here, and the base call then handles the
                // rest of the revert.
                RoofColor = copySettings.RoofColor;
                WallColor = copySettings.WallColor;
            }

            base.RevertChanges();
        }
    }
}
