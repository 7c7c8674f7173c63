/*
 * Result record for one checked drawing object identified by its numeric Handle. It holds the
 * current color, line type, line weight, layer and source, per-attribute validity flags with an
 * overall IsValid, suggested Fix* values, and IsOnCorrectLayer. The constructor copies each
 * argument into its property with no checks, so nothing here ties IsValid to the individual flags
 * or CanBeFixed to the Fix* values. Whoever builds the item must keep them consistent.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class CheckedObjectItem : ICheckedObjectItem
    {
        /// <summary>
        /// Color and fixColor are taken as the concrete EntityColor but exposed as IEntityColor, so
        /// the setters accept any implementation.
        /// </summary>
        public CheckedObjectItem(long handle,
                                 EntityColor color,
                                 string displayName,
                                 System.Collections.Generic.IEnumerable<string> errorMessages,
                                 NLCSEntityType entityType,
                                 bool isNlcsStandard,
                                 bool isValid,
                                 bool isValidColor,
                                 bool isValidLineType,
                                 bool isValidLineWeight,
                                 bool canBeFixed,
                                 EntityColor fixColor,
                                 string fixLineType,
                                 double fixLineWeight,
                                 bool isExternal,
                                 string layerName,
                                 string lineType,
                                 double lineWeight,
                                 string source,
                                 bool isOnCorrectLayer)
        {
            Handle = handle;
            Color = color;
            DisplayName = displayName;
            ErrorMessages = errorMessages;
            EntityType = entityType;
            IsNlcsStandard = isNlcsStandard;
            IsValid = isValid;
            IsValidColor = isValidColor;
            IsValidLineType = isValidLineType;
            IsValidLineWeight = isValidLineWeight;
            CanBeFixed = canBeFixed;
            FixColor = fixColor;
            FixLineType = fixLineType;
            FixLineWeight = fixLineWeight;
            IsExternal = isExternal;
            LayerName = layerName;
            LineType = lineType;
            LineWeight = lineWeight;
            Source = source;
            IsOnCorrectLayer = isOnCorrectLayer;
        }

        public long Handle { get; set; }

        public IEntityColor Color { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Stores the caller's sequence reference without copying, so a lazy query passed in is
        /// re-run on each enumeration.
        /// </summary>
        public IEnumerable<string> ErrorMessages { get; set; }

        public NLCSEntityType EntityType { get; set; }

        public bool IsNlcsStandard { get; set; }

        public bool IsValid { get; set; }

        public bool IsValidColor { get; set; }

        public bool IsValidLineType { get; set; }

        public bool IsValidLineWeight { get; set; }

        public bool CanBeFixed { get; set; }

        public IEntityColor FixColor { get; set; }

        public string FixLineType { get; set; }

        public double FixLineWeight { get; set; }

        /// <summary>
        /// Get-only, so unlike the other flags it cannot change after construction.
        /// </summary>
        public bool IsExternal {get;}

        public string LayerName { get; set; }

        public string LineType { get; set; }

        public double LineWeight { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// Set only from the constructor argument or the setter. Nothing here compares LayerName
        /// against an expected layer to derive it.
        /// </summary>
        public bool IsOnCorrectLayer { get; set; }
    }
}
