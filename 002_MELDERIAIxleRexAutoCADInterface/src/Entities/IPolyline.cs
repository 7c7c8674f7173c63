/*
 * Polyline wrapper on top of ICurve: vertex coordinates, a settable Closed flag and a spanned
 * area. GetCoordinatesInMeters needs the document units, and Join takes the handles of the lines
 * to join within a transaction.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    /// <summary>
    /// Represents a wrapper for native @Polyline
    /// </summary>
    public interface IPolyline : ICurve
    {
        string DisplayHandle { get; }
        IEnumerable<ICoordinate> Coordinates { get; }
        bool Closed { get; set; }
        double SpannedArea { get; }
        IEnumerable<ICoordinate> GetCoordinatesInMeters(Units documentUnits);

        void Join(ITransaction transaction, IEnumerable<long> joinLineHandles);
    }
}
