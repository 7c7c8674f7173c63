/*
 * A height at an X, Y point, plus a HasValue flag.
 */
namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface IPeilmaat
    {
        double X { get; }
        double Y { get; }
        double HeightValue { get; }
        bool HasValue { get; }
    }
}
