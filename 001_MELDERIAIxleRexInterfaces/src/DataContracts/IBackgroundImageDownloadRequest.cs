/*
 * Describes a download of background image tiles: which tiles, at which tile-matrix level, of
 * which map type and aerial photo year.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IBackgroundImageDownloadRequest
    {
        IEnumerable<IWebMapTile> Tiles { get; }

        int TileMatrixValue { get; }

        MapType MapType { get; }

        AerialPhotoVersion Year { get; }
    }
}
