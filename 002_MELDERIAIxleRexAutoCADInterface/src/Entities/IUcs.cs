/*
 * A user coordinate system that exposes only its rotation, as a double.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    public interface IUcs
    {
        double UcsRotation { get; }
    }
}
