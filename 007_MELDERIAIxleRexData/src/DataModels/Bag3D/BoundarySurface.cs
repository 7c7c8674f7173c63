/*
 * Model of one boundary surface: its coordinates, a semantics dictionary of string keys to
 * arbitrary values, and a layer name. The constructor takes a concrete Coordinate array, but the
 * property is typed as IEnumerable<ICoordinate>, so its setter accepts any coordinate sequence.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.BAG3D;

namespace MELDERIA.IxleRex.Data.DataModels.Bag3D
{
    public class BoundarySurface : IBoundarySurface
    {
        public BoundarySurface(Coordinate[] boundaryPoints,
                               IDictionary<string, object> semantics,
                               string layerName)
        {
            BoundaryPoints = boundaryPoints;
            Semantics = semantics;
            LayerName = layerName;
        }
        public IEnumerable<ICoordinate> BoundaryPoints { get; set; }

        public IDictionary<string, object> Semantics { get; set; }

        public string LayerName { get; set; }
    }
}
