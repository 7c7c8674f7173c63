/*
 * Holds the options of one KlicRequest: the source folder, layer mappings, which content kinds to
 * include, how layer names are formed, and color and line weight values for three categories.
 * Every value comes from the constructor and is get-only except FilePath. The constructor fills
 * FilePath from tempFilePath, and it can be replaced later.
 */
using MELDERIA.IxleRex.Data.Utils;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    /// <summary>
    /// Representation of the payload getting send to the cloud for this type of request
    /// </summary>
    public class KlicRequest : IKlicRequest
    {
        /// <summary>
        /// Three color and line-weight pairs follow the include flags, in the order annotation,
        /// dimension, EV zone. The weights are nullable, so a caller can pass null instead of a
        /// number, and null stays distinct from 0.
        /// </summary>
        public KlicRequest(string klicFolderPath,
                           IEnumerable<IKlicLayerMapping> mappings,
                           bool includeGeometry,
                           bool includeDimensions,
                           bool includeAnnotations,
                           bool includeAdministratorInLayerName,
                           bool includeNumberInLayerName,
                           IEntityColor annotationColor, double? annotationLineWeight,
                           IEntityColor dimensionColor, double? dimensionLineWeight,
                           IEntityColor eVZoneColor, double? eVZoneLineWeight,
                           string tempFilePath)
        {
            // Values are stored as passed, with no null or range checks, so a null folder path or
            // color is accepted here.
            KlicFolderPath = klicFolderPath;
            Mappings = mappings;
            IncludeGeometry = includeGeometry;
            IncludeDimensions = includeDimensions;
            IncludeAnnotations = includeAnnotations;
            IncludeAdministratorInLayerName = includeAdministratorInLayerName;
            IncludeNumberInLayerName = includeNumberInLayerName;
            AnnotationColor = annotationColor;
            AnnotationLineWeight = annotationLineWeight;
            DimensionColor = dimensionColor;
            DimensionLineWeight = dimensionLineWeight;
            EVZoneColor = eVZoneColor;
            EVZoneLineWeight = eVZoneLineWeight;
            // The constructor renames only this value: the tempFilePath argument becomes FilePath.
            FilePath = tempFilePath;

        }


        public string KlicFolderPath { get; }

        /// <summary>
        /// Keeps the caller's mapping sequence by reference, without copying it.
        /// </summary>
        public IEnumerable<IKlicLayerMapping> Mappings { get; }

        /// <summary>
        /// Lijnen
        /// </summary>
        public bool IncludeGeometry { get; }

        /// <summary>
        /// Afmetingen
        /// </summary>
        public bool IncludeDimensions { get; }

        /// <summary>
        /// Teksten en tabellen
        /// </summary>
        public bool IncludeAnnotations { get; }

        /// <summary>
        /// Beheerder
        /// </summary>
        public bool IncludeAdministratorInLayerName { get; }

        /// <summary>
        /// Nummer
        /// </summary>
        public bool IncludeNumberInLayerName { get; }

        public IEntityColor AnnotationColor { get; }

        public double? AnnotationLineWeight { get; }

        public IEntityColor DimensionColor { get; }

        public double? DimensionLineWeight { get; }

        public IEntityColor EVZoneColor { get; }

        public double? EVZoneLineWeight { get; }

        /// <summary>
        /// This gets set after the temp file is created, which is used in the message sent to the cloud.
        /// </summary>
        public string FilePath { get; set; }
    }
}
