/*
 * Holds the drawing attributes of one NLCS object state: a main color, separate colors for hatch,
 * intersection, hidden and tessellation, and a line type and weight.
 */
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class NlcsAttributes : INlcsAttributes
    {
        public NlcsAttributes(EntityColor color, EntityColor color_Hatch, EntityColor color_Intersection, EntityColor color_Hidden, EntityColor color_Tesselation, string lineType, double lineWeight)
        {
            Color = color;
            Color_Hatch = color_Hatch;
            Color_Intersection = color_Intersection;
            Color_Hidden = color_Hidden;
            Color_Tesselation = color_Tesselation;
            LineType = lineType;
            LineWeight = lineWeight;
        }

        public IEntityColor Color { get; set; }

        public IEntityColor Color_Hatch { get; set; }

        public IEntityColor Color_Intersection { get; set; }

        public IEntityColor Color_Hidden { get; set; }

        public IEntityColor Color_Tesselation { get; set; }

        public string LineType { get; set; }

        public double LineWeight { get; set; }

        public static NlcsAttributes CreateDefault()
        {
            // Each of the five colors is its own index color 0 with zero components, the same
            // values ByIndex(0) would give; line type is CONTINUOUS and line weight 0.18.
            return new NlcsAttributes(new EntityColor(0, 0, 0, 0, false), new EntityColor(0, 0, 0, 0, false), new EntityColor(0, 0, 0, 0, false), new EntityColor(0, 0, 0, 0, false), new EntityColor(0, 0, 0, 0, false), "CONTINUOUS", 0.18);
        }
    }
}
