/*
 * Holds the area boundary and the GWSW themes for a request; the boundary is fixed in the
 * constructor, while the themes may be replaced.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class GwswRequest : IGwswRequest
    {
        public GwswRequest(IEnumerable<ICoordinate> coordinates, IEnumerable<string> themes)
        {
            BoundaryPoints = coordinates;
            GwswThemes = themes;
        }

        public IEnumerable<ICoordinate> BoundaryPoints { get; }

        public IEnumerable<string> GwswThemes { get; set; }
    }
}
