using MELDERIA.IxleRex.Data.Utils;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    /// <summary>
    /// Representation of a webmap tile which is sent back from the cloud after doing a webmap tiles service request
    /// </summary>
    public class WebMapTile : IWebMapTile
    {
        public WebMapTile()
        {
        }
        /// <summary>
        /// Column and row give the tile's place in the grid, while the corner values give its real
        /// extent.
        /// </summary>
        public int Column { get; set; }
        public int Row { get; set; }

        public double BottomLeftX { get; set; }
        public double BottomLeftY { get; set; }
        public double TopRightX { get; set; }
        public double TopRightY { get; set; }

        /// <summary>
        /// The path to the downloaded image for this tile, filled in from the cloud response.
        /// </summary>
        public string FilePath { get; set; }
    }
}
