using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    /// <summary>
    /// Representation of the payload getting send to the cloud for this type of request
    /// </summary>
    public class WebMapTilesRequest : IWebMapTilesRequest
    {
        public IEnumerable<ICoordinate> BoundaryCoordinates { get; set; }

        /// <summary>
        /// Picks the tile matrix level; the bounds are checked neither here nor by the property.
        /// </summary>
        public int TileMatrixValue { get; set; }

        public AerialPhotoVersion Year { get; set; }

    }
}
