/*
 * Wraps the boundary points of an area for a Bag3D request; the sequence is stored as passed in
 * and cannot be replaced afterwards.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class Bag3DRequest : IBAG3DRequest
    {
        public Bag3DRequest(IEnumerable<ICoordinate> boundaryPoints)
        {
            BoundaryPoints = boundaryPoints;
        }

        public IEnumerable<ICoordinate> BoundaryPoints { get; }
    }
}
