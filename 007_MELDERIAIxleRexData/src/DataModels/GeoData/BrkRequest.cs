/*
 * Collects the settings of a BRK request: the area boundary, the themes, three switches for
 * labelling parcels with number, township and area, overrides and three text heights. Only
 * BrkThemes can be replaced after construction.
 */
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BrkRequest : IBrkRequest
    {
        /// <summary>
        /// The three parcel booleans come right after the themes, before overrides and then the
        /// annotation, building number and street name heights, so positional calls must keep this
        /// order.
        /// </summary>
        public BrkRequest(IEnumerable<ICoordinate> boundaryPoints, IEnumerable<string> brkThemes, bool addNumbersToParcels, bool addTownshipToParcels, bool addAreaToParcels, IEnumerable<IPdokOverride> overrides, string textHeightAnnotations, string textHeightBuildingNumber, string textHeightStreetnames)
        {
            BoundaryPoints = boundaryPoints;
            BrkThemes = brkThemes;
            AddNumbersToParcels = addNumbersToParcels;
            AddTownshipToParcels = addTownshipToParcels;
            AddAreaToParcels = addAreaToParcels;
            Overrides = overrides;
            TextHeightAnnotations = textHeightAnnotations;
            TextHeightBuildingNumber = textHeightBuildingNumber;
            TextHeightStreetnames = textHeightStreetnames;
        }

        public IEnumerable<ICoordinate> BoundaryPoints { get; }

        public IEnumerable<string> BrkThemes { get; set; }

        public bool AddNumbersToParcels { get; }

        public bool AddTownshipToParcels { get; }

        public bool AddAreaToParcels { get; }

        public IEnumerable<IPdokOverride> Overrides { get; }

        public string TextHeightAnnotations { get; }

        public string TextHeightBuildingNumber { get; }

        public string TextHeightStreetnames { get; }
    }
}
