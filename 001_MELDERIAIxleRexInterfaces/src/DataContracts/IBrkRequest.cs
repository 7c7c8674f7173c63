/*
 * Describes a BRK request: boundary, themes, parcel labelling options for number, township and
 * area, style overrides and text heights as strings.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IBrkRequest
    {
        IEnumerable<ICoordinate> BoundaryPoints { get; }
        /// <summary>
        /// BrkThemes is the only settable member here, so callers can replace the theme list after
        /// the request is built.
        /// </summary>
        IEnumerable<string> BrkThemes { get; set; }
        bool AddNumbersToParcels { get; }
        bool AddTownshipToParcels { get; }
        bool AddAreaToParcels { get; }
        IEnumerable<IPdokOverride> Overrides { get; }
        string TextHeightAnnotations { get; }
        string TextHeightBuildingNumber { get; }
        string TextHeightStreetnames { get; }
    }
}
