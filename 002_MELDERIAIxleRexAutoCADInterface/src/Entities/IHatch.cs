/*
 * Hatch entity wrapper that adds only the hatch's name.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    public interface IHatch : IEntity
    {
        string Name { get; }
    }
}
