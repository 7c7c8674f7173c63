/*
 * Describes one stored background picture: the file path, its height and width, where it is
 * placed, the tile row and column span it was built from, its zoom level, and its map type and
 * photo version. The constructor sets every property at once, and all of them except MapType can
 * be changed later.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BackgroundImage : IBackgroundImage
    {
        public BackgroundImage(string filePath, double height, Coordinate insertionPoint, int tileColumnEnd, int tileColumnStart, int tileRowEnd, int tileRowStart, double width, int zoomFactor, MapType mapType, AerialPhotoVersion year)
        {
            FilePath = filePath;
            Height = height;
            InsertionPoint = insertionPoint;
            TileColumnEnd = tileColumnEnd;
            TileColumnStart = tileColumnStart;
            TileRowEnd = tileRowEnd;
            TileRowStart = tileRowStart;
            Width = width;
            ZoomFactor = zoomFactor;
            MapType = mapType;
            Year = year;
        }

        public string FilePath { get; set; }

        public double Height { get; set; }

        public ICoordinate InsertionPoint { get; set; }

        public int TileColumnEnd { get; set; }

        public int TileColumnStart { get; set; }

        public int TileRowEnd { get; set; }

        public int TileRowStart { get; set; }

        public double Width { get; set; }

        public int ZoomFactor { get; set; }

        /// <summary>
        /// Getter-only, so the map type given to the constructor stays fixed, unlike every other
        /// property here.
        /// </summary>
        public MapType MapType { get; }

        public AerialPhotoVersion Year { get; set; }
    }
}
