/*
 * Carries the result of reading a KLIC notification: its border entity, the drawing model, the
 * layer mappings and its number, name and type.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IKlicMeldingResponse
    {
        IDrawableEntity Border { get; }
        IDrawingModel Drawing { get; }
        IEnumerable<IKlicLayerMapping> Mappings { get; }
        string KlicNumber { get; }
        string KlicberichtName { get; }
        string KlicType { get; }
    }
}
