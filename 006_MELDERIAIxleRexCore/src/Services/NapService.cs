/*
 * Fetches elevation data through the geodata client. It can return one drawable point for a
 * coordinate, or start a job over a boundary with DeltaX and DeltaY spacing values, a text height
 * and a ground-level flag.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Services
{
    public class NapService : INapService
    {
        private readonly IGeoDataClient _geoDataClient;

        public NapService(IGeoDataClient geoDataClient)
        {
            _geoDataClient = geoDataClient;
        }

        public async Task<IDrawableEntity> GetPoint(double x, double y, TextHeight textHeight, bool useGroundLevel)
        {
            // The doubles and enum are formatted with the invariant culture, so a dot decimal
            // separator ends up in the query.
            return await _geoDataClient.Get<DrawableEntity>(FormattableString.Invariant($"nap?x={x}&y={y}&textCode={textHeight}&groundLevel={useGroundLevel}"));
        }

        /// <summary>
        /// Returns true when PostJobRequest gives back a non-empty string and false for null or
        /// empty. The boundary handle is passed with the request, and TextCode carries the enum's
        /// name, e.g. a member named Small is sent as "Small".
        /// </summary>
        public async Task<bool> PostRequest(IEnumerable<ICoordinate> boundaryCoordinates, string boundaryHandle, uint deltaX, uint deltaY, TextHeight textHeight, bool useGroundLevel)
        {
            var request = new NapRequest()
            {
                BoundaryPoints = boundaryCoordinates,
                DeltaX = deltaX,
                DeltaY = deltaY,
                TextCode = textHeight.ToString(),
                UseGroundLevel = useGroundLevel
            };
            if (!string.IsNullOrEmpty(await _geoDataClient.PostJobRequest(request, "nap", boundaryHandle)))
            {
                return true;
            }
            else
                return false;
        }
    }
}
