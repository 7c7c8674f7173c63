/*
 * Read-only layer settings for drawing: NLCS id, main group, name, color, line type, line weight
 * and preview image URL.
 */
namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface ILayerProperties
    {
        int NlcsId { get; }

        string MainGroup { get; }

        string LayerName { get; }

        IEntityColor Color { get; }

        string LineType { get; }

        double LineWeight { get; }

        string PreviewImageUrl { get; }
    }
}
