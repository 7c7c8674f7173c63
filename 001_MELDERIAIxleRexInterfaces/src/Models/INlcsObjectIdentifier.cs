/*
 * Identifies an NLCS object by its main group and name pair.
 */
namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface INlcsObjectIdentifier
    {
        string MainGroup { get; set; }
        string Name { get; set; }
    }
}
