/*
 * Gathers drawing items that share a layer and insert name into one group with a count and running
 * length and area totals. CreateGroup seeds a group from the first item, UpdateGroup adds each
 * later item, and Key gives the text that identifies the group.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using System;

namespace MELDERIA.IxleRex.Core.Models
{
    public class ModelItemGroup : IModelItemGroup
    {
        private ModelItemGroup(ModelItemType type, string layerName, string insertName, int dimension, IHatchPattern hatchPattern, int colorIndex, string lineType)
        {
            Type = type;
            LayerName = layerName;
            Dimension = dimension;
            InsertName = insertName;
            HatchPattern = hatchPattern;
            ColorIndex = colorIndex;
            LineType = lineType;
        }

        /// <summary>
        /// The layer name alone, or the layer and insert name joined by a colon, e.g. "Walls:Door".
        /// </summary>
        public string Key
        {
            get
            {
                var key = LayerName;
                if (!string.IsNullOrEmpty(InsertName))
                {
                    key = $"{key}:{InsertName}";
                }
                return key;
            }
        }

        public string LayerName { get; }

        public string InsertName { get; }

        public ModelItemType Type { get; }

        public int Dimension { get; private set; }

        public int Count { get; private set; }

        public double? TotalLength { get; private set; }

        public double? TotalArea { get; private set; }

        public IHatchPattern HatchPattern { get; set; }

        public int ColorIndex { get; }

        public string LineType { get; }

        /// <summary>
        /// The first item counts as 1, and its length and area become the starting totals. A null
        /// value here means that total is never tracked.
        /// </summary>
        public static ModelItemGroup CreateGroup(IModelItem modelItem)
        {
            var group = new ModelItemGroup(modelItem.Type, modelItem.LayerName, modelItem.InsertName, modelItem.Dimension, modelItem.HatchPattern, modelItem.ColorIndex, modelItem.LineType)
            {
                Count = 1,
                TotalArea = modelItem.Area,
                TotalLength = modelItem.Length
            };

            return group;
        }

        public void UpdateGroup(double? length, double? area)
        {
            Count++;
            // A total that started null stays null. Nullable addition also turns a total null once
            // a null value is added, e.g. 5 + null gives null.
            if (TotalLength != null)
            {
                TotalLength = TotalLength + length;
            }

            if (TotalArea != null)
            {
                TotalArea = TotalArea + area;
            }
        }
    }
}
