/*
 * A read-only point with X, Y and Z values.
 */
namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface ICoordinate
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }
}
