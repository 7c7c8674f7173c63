namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// A tile of a web map
    /// </summary>
    public interface IWebMapTile
    {
        /// <summary>
        /// Tile column
        /// </summary>
        int Column { get; }

        /// <summary>
        /// Tile row
        /// </summary>
        int Row { get; }

        /// <summary>
        /// X-coordinate of the bottom left corner
        /// </summary>
        double BottomLeftX { get; set; }

        /// <summary>
        /// Y-coordinate of the bottom left corner
        /// </summary>
        double BottomLeftY { get; set; }

        /// <summary>
        /// X-coordinate of the top right corner
        /// </summary>
        double TopRightX { get; set; }

        /// <summary>
        /// Y-coordinate of the top right corner
        /// </summary>
        double TopRightY { get; set; }

        /// <summary>
        /// File path of the background image
        /// </summary>
        string FilePath { get; set; }
    }
}
