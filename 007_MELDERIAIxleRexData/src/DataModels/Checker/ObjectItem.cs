/*
 * Describes one drawing object sent for checking: entity type, handle, color, display name, layer,
 * line type, line weight, source and an external flag. The base constructor sets these, and two
 * overloads chain to it to add either a dimension style name or a text height with a text style.
 * Values the chosen overload does not set keep their defaults: null for strings and 0 for
 * TextHeight.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class ObjectItem : IObjectItem
    {
        public ObjectItem(NLCSEntityType entityType,
                          long entityHandle,
                          IEntityColor color,
                          string displayName,
                          string layer,
                          string lineType,
                          double lineWeight,
                          string source,
                          bool isExternalObject)
        {
            EntityType = entityType;
            EntityHandle = entityHandle;
            Color = color;
            DisplayName = displayName;
            Layer = layer;
            // Upper-casing uses the current culture, so "Dashed" is stored as "DASHED". A null
            // lineType throws NullReferenceException here, which also fails both chained
            // overloads.
            LineType = lineType.ToUpper();
            LineWeight = lineWeight;
            Source = source;
            IsExternalObject = isExternalObject;
        }

        public ObjectItem(NLCSEntityType entityType,
                          long entityHandle,
                          IEntityColor color,
                          string displayName,
                          string layer,
                          string lineType,
                          double lineWeight,
                          string source,
                          bool isExternalObject,
                          string dimensionStyle)
            : this(entityType, entityHandle, color, displayName, layer, lineType, lineWeight, source, isExternalObject)
        {
            // Runs after the chained base constructor, so the shared fields are already set when
            // the dimension style is added.
            DimensionStyleName = dimensionStyle;
        }

        public ObjectItem(NLCSEntityType entityType, 
                          long entityHandle,
                          IEntityColor color,
                          string displayName, 
                          string layer, 
                          string lineType, 
                          double lineWeight,
                          string source,
                          bool isExternalObject,
                          double textHeight,
                          string textStyle)
            : this(entityType, entityHandle, color, displayName, layer, lineType, lineWeight, source, isExternalObject)
        {
            TextHeight = textHeight;
            TextStyleName = textStyle;
        }

        public IEntityColor Color { get; }

        public string DimensionStyleName { get; }

        public string DisplayName { get; }

        public long EntityHandle { get; }

        public NLCSEntityType EntityType { get; }

        /// <summary>
        /// HatchPattern is the only settable property and no constructor sets it, so it stays null
        /// unless assigned after construction.
        /// </summary>
        public string HatchPattern { get; set; }

        public string Layer { get; }

        public string LineType { get; }

        public double LineWeight { get; }

        public string Source { get; }

        public double TextHeight { get; }

        public string TextStyleName { get; }

        public bool IsExternalObject { get; }
    }
}
