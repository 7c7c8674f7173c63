/*
 * Describes one layer to be checked by name, color, line type, line weight and source. Every value
 * except Source is get-only and fixed by the constructor, and unlike ObjectItem the line type is
 * stored without case conversion.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Data.Utils;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class LayerItem : ILayerItem
    {
        public LayerItem(string name, IEntityColor color, string lineType, double lineWeight, string source)
        {
            Name = name;
            Color = color;
            LineType = lineType;
            LineWeight = lineWeight;
            Source = source;
        }

        public string Name { get; }

        public IEntityColor Color { get; }

        public string LineType { get; }

        public double LineWeight { get; }

        public string Source { get; set; }
    }
}
