/*
 * Collects the settings of a BGT request: the area boundary, which themes to fetch, whether fills
 * use a pattern, a list of overrides, and text heights for building numbers and street names, all
 * fixed in the constructor.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BgtRequest : IBgtRequest
    {
        public BgtRequest(IEnumerable<ICoordinate> boundaryPoints, IEnumerable<string> themes, bool fillPattern, IEnumerable<IPdokOverride> overrides, string textHeightBuildingNumber, string textHeightStreetnames)
        {
            BoundaryPoints = boundaryPoints;
            BgtThemes = themes;
            FillPattern = fillPattern;
            Overrides = overrides;
            TextHeightBuildingNumber = textHeightBuildingNumber;
            TextHeightStreetnames = textHeightStreetnames;
        }

        public IEnumerable<string> BgtThemes { get; }

        public IEnumerable<ICoordinate> BoundaryPoints { get; }

        public bool FillPattern { get; }

        public IEnumerable<IPdokOverride> Overrides { get; }

        /// <summary>
        /// Both text heights are kept as strings, not numbers, so any parsing falls to whoever
        /// reads them.
        /// </summary>
        public string TextHeightBuildingNumber { get; }

        public string TextHeightStreetnames { get; }
    }
}
