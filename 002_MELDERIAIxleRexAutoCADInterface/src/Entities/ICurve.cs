/*
 * Curve wrapper that adds length, an optional area and key points to an entity. Area is nullable
 * while Length is a plain double, so callers must handle a missing area.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    /// <summary>
    /// Represents a wrapper for @Curve
    /// </summary>
    public interface ICurve : IEntity
    {
        double? Area { get; }
        double Length { get; }
        ICoordinate MinPoint { get; }
        ICoordinate StartPoint { get; }
        ICoordinate EndPoint { get; }

        /// <summary>
        /// Takes the document's Units, so the result depends on the drawing's unit setting as well
        /// as on both curves.
        /// </summary>
        ICoordinate GetPerpendicularPoint(ITransaction transaction, ICurve curve, ICoordinate oppositePoint, Units documentUnits);
        ICoordinate GetPointAtDistance(ITransaction transaction, double distance);
    }
}
