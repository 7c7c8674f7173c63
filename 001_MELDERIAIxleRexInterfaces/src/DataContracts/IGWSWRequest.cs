/*
 * Describes a GWSW data request: the boundary of the area and the themes to fetch.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IGwswRequest
    {
        IEnumerable<ICoordinate> BoundaryPoints { get; }

        IEnumerable<string> GwswThemes { get; set; }
    }
}
