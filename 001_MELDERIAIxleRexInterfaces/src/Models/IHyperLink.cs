/*
 * A read-only link attached to a drawable entity, with a name and a description.
 */
namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface IHyperLink
    {
        string Name { get; }
        string Description { get; }
    }
}
