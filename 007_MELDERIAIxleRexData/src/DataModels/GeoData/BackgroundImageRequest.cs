/*
 * Holds the inputs of a background image download: the tiles to fetch, a tile matrix value, an
 * infrared switch, the map type and the photo version, all set by the caller after construction.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BackgroundImageRequest : IBackgroundImageDownloadRequest
    {
        public IEnumerable<IWebMapTile> Tiles { get; set; }

        public int TileMatrixValue { get; set; }

        public bool UseInfrared { get; set; }

        public MapType MapType { get; set; }

        public AerialPhotoVersion Year { get; set; }
    }
}
