/*
 * Describes a NAP height request over a boundary with text code and ground-level option; DeltaX
 * and DeltaY are unsigned, so they can never be negative.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface INapRequest
    {
        IEnumerable<ICoordinate> BoundaryPoints { get; }

        uint DeltaX { get; }

        uint DeltaY { get; }

        string TextCode { get; }
        bool UseGroundLevel { get; }
    }
}
