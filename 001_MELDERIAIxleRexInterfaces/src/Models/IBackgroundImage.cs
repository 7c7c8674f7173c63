/*
 * Describes a placed background image: its file, size, insertion point, the tile row and column
 * range it covers, zoom, map type and year.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface IBackgroundImage
    {
        string FilePath { get; set; }
        double Height { get; set; }
        ICoordinate InsertionPoint { get; set; }

        int TileColumnEnd { get; set; }

        int TileColumnStart { get; set; }

        int TileRowEnd { get; set; }

        int TileRowStart { get; set; }

        double Width { get; set; }

        /// <summary>
        /// ZoomFactor, MapType and Year are read-only; placement and tile range stay settable.
        /// </summary>
        int ZoomFactor { get; }
        MapType MapType { get; }

        AerialPhotoVersion Year { get; }
    }
}
