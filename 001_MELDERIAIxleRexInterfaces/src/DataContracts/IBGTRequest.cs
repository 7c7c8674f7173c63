/*
 * Describes a BGT data request: the themes to fetch inside a boundary, a fill-pattern option,
 * per-item style overrides and text heights given as strings.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    public interface IBgtRequest
    {
        IEnumerable<string> BgtThemes { get; }
        IEnumerable<ICoordinate> BoundaryPoints { get; }
        bool FillPattern { get; }
        IEnumerable<IPdokOverride> Overrides { get; }
        string TextHeightBuildingNumber { get; }
        string TextHeightStreetnames { get; }
    }
}
