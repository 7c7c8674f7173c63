/*
 * Draws a single drawable entity, yielding a sequence of long values rather than one value.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces
{
    public interface IDrawHandler
    {
        IEnumerable<long> DrawEntity(IDrawableEntity drawableEntity);
    }
}
