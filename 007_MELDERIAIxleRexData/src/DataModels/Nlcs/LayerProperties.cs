/*
 * Describes a drawing layer: its NLCS id and main group, which stay fixed, and its name, color,
 * line type, line weight and preview image URL, which can be changed.
 */
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class LayerProperties : ILayerProperties
    {
        /// <summary>
        /// Color arrives as a concrete EntityColor but is stored as IEntityColor, so the setter
        /// later accepts any implementation.
        /// </summary>
        public LayerProperties(int nlcsId, string mainGroup, string layerName, EntityColor color, string lineType, double lineWeight, string previewImageUrl)
        {
            LayerName = layerName;
            Color = color;
            LineType = lineType;
            LineWeight = lineWeight;
            PreviewImageUrl = previewImageUrl;
            NlcsId = nlcsId;
            MainGroup = mainGroup;
        }

        public int NlcsId { get; }

        public string MainGroup { get; }

        public string LayerName { get; set; }

        public IEntityColor Color { get; set; }

        public string LineType { get; set; }

        public double LineWeight { get; set; }

        public string PreviewImageUrl { get; set; }
    }
}
