/*
 * Result record for one checked style: its font and NlcsStyleType with font and style-name
 * validity flags, plus the same color, line type, line weight, layer, source and fix fields as the
 * other checked items. The constructor copies each argument into its property with no validation
 * or derivation. IsValidFont and IsValidStyleName are stored independently of IsValid, so whoever
 * builds the item decides how they combine.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class CheckedStyleItem : ICheckedStyleItem
    {
        /// <summary>
        /// The first four parameters are the style-specific values. The rest follow the same order
        /// as the CheckedLayerItem constructor without its leading isLayerNameValid flag. The
        /// parameters from isValid through canBeFixed are five adjacent bools whose order must
        /// match exactly, since the compiler cannot catch a swapped pair.
        /// </summary>
        public CheckedStyleItem(string textFont,
                                NlcsStyleType styleType,
                                bool isValidFont,
                                bool isValidStyleName,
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
                                string source)
        {
            TextFont = textFont;
            StyleType = styleType;
            IsValidFont = isValidFont;
            IsValidStyleName = isValidStyleName;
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
        }

        public string TextFont { get; set; }

        public NlcsStyleType StyleType { get; set; }

        public bool IsValidFont { get; set; }

        public bool IsValidStyleName { get; set; }

        /// <summary>
        /// Stored as IEntityColor although the constructor takes EntityColor, so the setter accepts
        /// any implementation.
        /// </summary>
        public IEntityColor Color { get; set; }

        public string DisplayName { get; set; }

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
        /// IsExternal is get-only and keeps its constructor value, while every other property here
        /// has a setter.
        /// </summary>
        public bool IsExternal {get;}

        public string LayerName { get; set; }

        public string LineType { get; set; }

        public double LineWeight { get; set; }

        public string Source { get; set; }
    }
}
