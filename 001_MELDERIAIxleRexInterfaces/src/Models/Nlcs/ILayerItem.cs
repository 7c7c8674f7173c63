/*
 * A drawing layer as given to the checker: name, color, line type, weight and a settable Source.
 */
namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface ILayerItem
    {
        string Name { get; }

        IEntityColor Color { get; }

        string LineType { get; }

        double LineWeight { get; }
        string Source { get; set; }
    }
}
