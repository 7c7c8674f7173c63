/*
 * Holds the Klic options: last used file location, colors and line weights for annotations,
 * dimensions and the EV zone, layer mappings, and inclusion flags. The parameterless constructor
 * serves CreateDefault. Json.NET uses the other one, so that the interface-typed colors and
 * mappings are built from concrete types. Initialize fills unset values, and RevertChanges
 * restores the plain properties from the inherited _copy before deferring to the base.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.DataModels.Klic;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class KlicSettings : SettingsBase
    {
        #region Fields

        private string _lastUsedFileLocation;

        private bool? _includeGeometry;
        private bool? _includeDimensions;
        private bool? _includeAnnotations;

        private bool? _includeAdministratorInLayerName;
        private bool? _includeNumberInLayerName;

        private bool? _includeBackgroundImage;

        #endregion

        /// <summary>
        /// Json.NET does not use this constructor, because the other one carries [JsonConstructor].
        /// </summary>
        public KlicSettings()
        {

        }
        #region Constructor

        /// <summary>
        /// The parameters are the concrete EntityColor and KlicLayerMapping types, which Json.NET
        /// can create, while the properties they fill are interface types. The line weights and
        /// flags are not parameters, so they are set through their setters after construction.
        /// </summary>
        [JsonConstructor]
        public KlicSettings(EntityColor annotationColor, EntityColor dimensionColor, EntityColor evZoneColor,
            IEnumerable<KlicLayerMapping> layerMappings)
        {
            AnnotationColor = annotationColor;
            DimensionColor = dimensionColor;
            EvZoneColor = evZoneColor;

            // The IEnumerable<KlicLayerMapping> is stored as IEnumerable<IKlicLayerMapping>
            // through interface covariance; the same collection is kept and nothing is copied.
            LayerMappings = layerMappings;
        }

        #endregion

        #region Properties

        public string LastUsedFileLocation
        {
            get => _lastUsedFileLocation;
            set
            {
                _lastUsedFileLocation = value;
                RequestSave();
            }
        }

        public IEntityColor AnnotationColor { get; set; }
        public IEntityColor DimensionColor { get; set; }
        public IEntityColor EvZoneColor { get; set; }

        public LineWeight? AnnotationLineWeight { get; set; }
        public LineWeight? DimensionLineWeight { get; set; }
        public LineWeight? EvZoneLineWeight { get; set; }

        public IEnumerable<IKlicLayerMapping> LayerMappings { get; set; }

        public bool? IncludeGeometry
        {
            get => _includeGeometry;
            set
            {
                _includeGeometry = value;
                RequestSave();
            }
        }

        public bool? IncludeDimensions
        {
            get => _includeDimensions;
            set
            {
                _includeDimensions = value;
                RequestSave();
            }
        }

        public bool? IncludeAnnotations
        {
            get => _includeAnnotations;
            set
            {
                _includeAnnotations = value;
                RequestSave();
            }
        }

        /// <summary>
        /// This setter and the next two skip RequestSave, unlike the three Include flags above, so
        /// changing them does not request a save on its own.
        /// </summary>
        public bool? IncludeAdministratorInLayerName
        {
            get => _includeAdministratorInLayerName;
            set
            {
                _includeAdministratorInLayerName = value;
            }
        }

        public bool? IncludeNumberInLayerName
        {
            get => _includeNumberInLayerName;
            set
            {
                _includeNumberInLayerName = value;
            }
        }

        public bool? IncludeBackgroundImage
        {
            get => _includeBackgroundImage;
            set
            {
                _includeBackgroundImage = value;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Only the EV zone color and line weight get values here. AnnotationColor, DimensionColor
        /// and their line weights stay null, and Initialize does not fill them.
        /// </summary>
        public static KlicSettings CreateDefault()
        {
            var settings = new KlicSettings
            {
                EvZoneColor = new EntityColor(10, 0, 0, 0, false),
                EvZoneLineWeight = LineWeight.LineWeight040
            };

            settings.Initialize();

            return settings;
        }

        #endregion

        #region SettingsBase Implementation

        public override void Initialize()
        {
            if (!_hasInitialized)
            {
                // A missing or empty location falls back to the system temporary folder.
                if (string.IsNullOrEmpty(LastUsedFileLocation)) LastUsedFileLocation = Path.GetTempPath();
                // Replaced with an empty list rather than left null, so an initialized instance
                // always has something to enumerate.
                LayerMappings = LayerMappings ?? new List<IKlicLayerMapping>();

                // Geometry, dimensions and annotations default to included, while the layer-name
                // flags and the background image default to off.
                IncludeAnnotations = IncludeAnnotations ?? true;
                IncludeDimensions = IncludeDimensions ?? true;
                IncludeGeometry = IncludeGeometry ?? true;

                IncludeAdministratorInLayerName = IncludeAdministratorInLayerName ?? false;
                IncludeNumberInLayerName = IncludeNumberInLayerName ?? false;

                IncludeBackgroundImage = IncludeBackgroundImage ?? false;

                base.Initialize();
            }
        }

        /// <summary>
        /// Restores colors, line weights, mappings and the three flags whose setters skip
        /// RequestSave, and only when _copy is a KlicSettings. LayerMappings takes the copy's
        /// collection reference, not a duplicate. base.RevertChanges runs in every case.
        /// </summary>
        public override void RevertChanges()
        {
            if (_copy is KlicSettings cSettings)
            {
                AnnotationColor = cSettings.AnnotationColor;
                AnnotationLineWeight = cSettings.AnnotationLineWeight;
                DimensionColor = cSettings.DimensionColor;
                DimensionLineWeight = cSettings.DimensionLineWeight;
                EvZoneColor = cSettings.EvZoneColor;
                EvZoneLineWeight = cSettings.EvZoneLineWeight;
                LayerMappings = cSettings.LayerMappings;
                IncludeAdministratorInLayerName = cSettings.IncludeAdministratorInLayerName;
                IncludeNumberInLayerName = cSettings.IncludeNumberInLayerName;
                IncludeBackgroundImage = cSettings.IncludeBackgroundImage;
            }

            base.RevertChanges();
        }

        #endregion
    }
}
