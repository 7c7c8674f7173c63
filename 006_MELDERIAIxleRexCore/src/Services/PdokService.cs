/*
 * Sends geo data requests through IGeoDataClient. The Send methods wrap their inputs in a request
 * model and post it as a job, together with the boundary handle and its value, and report only
 * whether a job id came back. The three image requests share one private helper that differs by
 * route and map type. Text height overrides from PdokSettings go into the BGT and BRK requests as
 * strings. The remaining methods read theme lists, tile lists, available years and a per-dataset
 * state text directly.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.Data.Interfaces;

namespace MELDERIA.IxleRex.Core.Services
{
    public class PdokService : IPdokService
    {
        private readonly IGeoDataClient _geoDataClient;
        private readonly PdokSettings _settings;

        public PdokService(IGeoDataClient geoDataClient, PdokSettings settings)
        {
            this._geoDataClient = geoDataClient;
            this._settings = settings;
        }

        /// <summary>
        /// The job id is not returned: callers get true for any non-empty id and false for null or
        /// empty.
        /// </summary>
        public async Task<bool> SendBgtRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, bool useTesselation, string boundaryHandle, long boundaryHandleValue, IEnumerable<IPdokOverride> overrides)
        {
            // Building number and street name heights are converted with ToString; the BRK request
            // below also sends an annotation height.
            var requestData = new BgtRequest(boundaryCoordinates, themes, useTesselation, overrides, _settings.TextHeightOverrideBuildingnumber.ToString(), _settings.TextHeightOverrideStreetnames.ToString());
            string jobId = await _geoDataClient.PostJobRequest<BgtRequest>(requestData, "bgt", boundaryHandle, boundaryHandleValue);
            if (!string.IsNullOrEmpty(jobId))
            {
                return true;
            }
            return false;
        }


        public async Task<bool> SendBrkRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, bool includeLabels, string boundaryHandle, long boundaryHandleValue, IEnumerable<IPdokOverride> overrides)
        {
            // includeLabels is passed three times, filling three separate label flags of
            // BrkRequest with one value.
            var requestData = new BrkRequest(boundaryCoordinates, themes, includeLabels, includeLabels, includeLabels, overrides, _settings.TextHeightOverrideAnnotations.ToString(), _settings.TextHeightOverrideBuildingnumber.ToString(), _settings.TextHeightOverrideStreetnames.ToString());
            string jobId = await _geoDataClient.PostJobRequest<BrkRequest>(requestData, "brk", boundaryHandle, boundaryHandleValue);
            if (!string.IsNullOrEmpty(jobId))
            {
                return true;
            }
            return false;
        }

        public async Task<bool> SendGwswRequest(IEnumerable<ICoordinate> boundaryCoordinates, IEnumerable<string> themes, string boundaryHandle, long boundaryHandleValue)
        {
            // GWSW requests carry only boundary and themes, with no overrides or text heights.
            var data = new GwswRequest(boundaryCoordinates, themes);
            string jobId = await _geoDataClient.PostJobRequest(data, "gwsw", boundaryHandle, boundaryHandleValue);
            if (!string.IsNullOrEmpty(jobId))
            {
                return true;
            }
            return false;
        }

        public async Task<bool> SendAerialPhotoRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, IxleRex.Interfaces.Enumerations.AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue)
        {
            // The three image methods differ only in route name and MapType; this one posts to
            // "AerialPhoto" with MapType.Aerial.
            return await SendBackgroundImageRequest(tiles, "AerialPhoto", zoomLevel, IxleRex.Interfaces.Enumerations.MapType.Aerial, year, boundaryHandle, boundaryHandleValue);
        }

        public async Task<bool> SendInfraredPhotoRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, IxleRex.Interfaces.Enumerations.AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue)
        {
            return await SendBackgroundImageRequest(tiles, "InfraredPhoto", zoomLevel, IxleRex.Interfaces.Enumerations.MapType.Infrared, year, boundaryHandle, boundaryHandleValue);
        }

        public async Task<bool> SendBgtMapRequest(IEnumerable<IWebMapTile> tiles, int zoomLevel, IxleRex.Interfaces.Enumerations.AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue)
        {
            return await SendBackgroundImageRequest(tiles, "BgtMap", zoomLevel, IxleRex.Interfaces.Enumerations.MapType.BgtMap, year, boundaryHandle, boundaryHandleValue);
        }

        public async Task<IEnumerable<IPdokTheme>> GetFeatureTypes(string topic)
        {
            // topic becomes the first path segment, so "bgt" gives bgt/themes?api-version=2.0; the
            // API version is fixed here.
            return await _geoDataClient.Get<IEnumerable<PdokTheme>>($"{topic}/themes?api-version=2.0");
        }

        public async Task<IEnumerable<IWebMapTile>> PostAerialPhotoTilesRequest(IEnumerable<ICoordinate> boundaryCoordinates, int zoomLevel, IxleRex.Interfaces.Enumerations.AerialPhotoVersion year)
        {
            WebMapTilesRequest requestData = new WebMapTilesRequest()
            {
                BoundaryCoordinates = boundaryCoordinates,
                TileMatrixValue = zoomLevel,
                Year = year
            };

            // Not a job: the reply is read directly as WebMapTile items instead of a job id.
            return await _geoDataClient.PostAsJson<IxleRex.Interfaces.DataContracts.IWebMapTilesRequest, IEnumerable<WebMapTile>>("AerialPhoto/gettiles", requestData);
        }

        public async Task<string> GetPdokStateUrl(IxleRex.Data.Enumerations.PdokDatasetState dataset)
        {
            // Maps each dataset to its route prefix. Ahn maps to "Nap" rather than to its own
            // name, and any value outside these seven gives an empty prefix, so the request goes
            // to "/pdok-state".
            string datasetEndpoint =
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Brk)       ? "Brk" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Bgt)       ? "Bgt" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Gwsw)      ? "Gwsw" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Aerial)    ? "AerialPhoto" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Infrared)   ? "InfraredPhoto" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.BgtMap)        ? "BgtMap" :
                (dataset == IxleRex.Data.Enumerations.PdokDatasetState.Ahn)       ? "Nap" : string.Empty;

            string endpoint = $"{datasetEndpoint}/pdok-state";
            // The reply is returned as raw text, not deserialized.
            return await _geoDataClient.GetStringResult(endpoint);
        }

        public async Task<IEnumerable<IxleRex.Interfaces.Enumerations.AerialPhotoVersion>> GetAerialPhotoYears()
        {
            return await _geoDataClient.Get<IEnumerable<IxleRex.Interfaces.Enumerations.AerialPhotoVersion>>("AerialPhoto/years");
        }

        private async Task<bool> SendBackgroundImageRequest(IEnumerable<IWebMapTile> tiles, string endpoint, int zoomLevel, IxleRex.Interfaces.Enumerations.MapType mapType, IxleRex.Interfaces.Enumerations.AerialPhotoVersion year, string boundaryHandle, long boundaryHandleValue)
        {
            var data = new BackgroundImageRequest()
            {
                Tiles = tiles,
                TileMatrixValue = zoomLevel,
                MapType = mapType,
                Year = year
            };

            // endpoint fills the argument that the dataset requests set to "bgt", "brk" or "gwsw",
            // and here it carries the capitalized route name.
            string jobId = await _geoDataClient.PostJobRequest<BackgroundImageRequest>(data, endpoint, boundaryHandle, boundaryHandleValue);
            if (!string.IsNullOrEmpty(jobId))
            {
                return true;
            }
            return false;
        }
    }
}
