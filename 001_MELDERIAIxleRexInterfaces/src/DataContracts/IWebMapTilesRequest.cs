/*
 * Asks for the web map tiles covering the area bounded by the given coordinates at one tile-matrix
 * level.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IWebMapTilesRequest
    {
        IEnumerable<ICoordinate> BoundaryCoordinates { get; }

        int TileMatrixValue { get; }
    }
}
