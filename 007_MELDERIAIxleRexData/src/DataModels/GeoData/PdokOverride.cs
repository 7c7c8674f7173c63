/*
 * Style override for one item keyed by Id: fill color, line color, line type, line weight and
 * theme. Id is fixed at construction while the style values have setters. Theme becomes an empty
 * string when omitted, and the colors are taken as EntityColor but stored as IEntityColor.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class PdokOverride : IPdokOverride
    {
        public PdokOverride(int id, EntityColor fillColor, EntityColor lineColor, string lineType, double lineWeight, string theme = "")
        {
            Id = id;
            FillColor = fillColor;
            LineColor = lineColor;
            LineType = lineType;
            LineWeight = lineWeight;
            Theme = theme;
        }

        public int Id { get; }

        public IEntityColor FillColor { get; set; }
        public IEntityColor LineColor { get; set; }
        public string LineType { get; set; }
        public double LineWeight { get; set; }
        public string Theme { get; set; }
    }
}
