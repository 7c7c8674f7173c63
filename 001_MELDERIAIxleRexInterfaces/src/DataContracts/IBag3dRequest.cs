/*
 * Describes a BAG3D data request by the boundary points of the area to fetch.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IBAG3DRequest
    {
        IEnumerable<ICoordinate> BoundaryPoints { get; }
    }
}
