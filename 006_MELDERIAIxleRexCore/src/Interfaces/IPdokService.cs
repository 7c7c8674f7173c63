/*
 * Asynchronous PDOK requests. Feature types and a dataset state URL are plain lookups, and aerial
 * photo years come back as AerialPhotoVersion values. A year and a zoom level then request tiles
 * for a boundary. The send members take either boundary coordinates with themes or a tile list,
 * plus a boundary handle string and long value, and each returns a bool.
 */
using MELDERIA.IxleRex.Data.Enumerations;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IPdokService
    {
        Task<IEnumerable<IPdokTheme>> GetFeatureTypes(string topic);

        Task<string> GetPdokStateUrl(PdokDatasetState dataset);

        Task<IEnumerable<AerialPhotoVersion>> GetAerialPhotoYears();

        Task<IEnumerable<IWebMapTile>> PostAerialPhotoTilesRequest(IEnumerable<ICoordinate> boundaryCoordinates, int zoomLevel, AerialPhotoVersion year);

        /// <summary>
        /// BGT and BRK requests also take overrides: BGT adds useTesselation and BRK adds
        /// includeLabels. The GWSW request takes only themes.
        /// </summary>
        Task<bool> SendBgtRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, bool useTesselation, string boundaryHandle, long boundaryHandleValue, IEnumerable<IPdokOverride> overrides);

        Task<bool> SendBrkRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, bool includeLabels, string boundaryHandle, long boundaryHandleValue, IEnumerable<IPdokOverride> overrides);

        Task<bool> SendGwswRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, string boundaryHandle, long boundaryHandleValue);

        /// <summary>
        /// The aerial, BGT map and infrared requests share one signature, so the tile sequence
        /// returned by PostAerialPhotoTilesRequest matches the type all three take.
        /// </summary>
        Task<bool> SendAerialPhotoRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue);

        Task<bool> SendBgtMapRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue);

        Task<bool> SendInfraredPhotoRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue);
    }
}
