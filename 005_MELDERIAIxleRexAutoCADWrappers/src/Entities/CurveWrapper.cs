/*
 * Wraps an AutoCAD curve and snapshots its length, plane normal, optional enclosed area and its
 * start, end and minimum-extent points in the constructor, so later reads need no transaction. The
 * constructor picks where the length comes from by concrete curve type, and only circles and
 * closed polylines get an area. CreateModelItem turns that snapshot, plus the color and linetype
 * resolved from the layer, into a model item. The geometric queries reopen native curves through
 * the transaction to measure along this curve or to drop a perpendicular onto it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities;

public class CurveWrapper : EntityWrapper, ICurve
{
    private readonly double _length;
    /// <summary>
    /// Curves handled by the default branch leave this as the zero vector, and
    /// GetPerpendicularPoint then rotates about the Z axis instead.
    /// </summary>
    private readonly Vector3d _normal;

    /// <summary>
    /// Build a curve
    /// </summary>
    /// <param name="curve">The AutoCAD curve.</param>
    public CurveWrapper(Curve curve) : this(curve, null)
    {
    }

    /// <summary>
    /// Build a curve
    /// </summary>
    /// <param name="curve">The AutoCAD curve.</param>
    /// <param name="editor">The editor.</param>
    public CurveWrapper(Curve curve, IEditor editor) : base(curve, editor)
    {
        switch (curve)
        {
            // if curve is a Line
            case Line line:
                _length = line.Length;
                _normal = line.Normal;
                break;

            // if curve is an Arc
            case Arc arc:
                _length = arc.Length;
                _normal = arc.Normal;
                break;

            // if curve is a Circle it has an Area
            case Circle circle:
                _length = circle.Circumference;
                _normal = circle.Normal;
                Area = circle.Area;
                break;

            // if curve is a Polyline it can have an Area
            case Polyline polyline:
                _length = polyline.Length;
                _normal = polyline.Normal;
                // Open polylines leave Area null, which CreateModelItem maps to type 1.
                if (polyline.Closed) Area = polyline.Area;
                break;

            // Any other curve type, such as a leader from LeaderWrapper, gets its length from the
            // distances at its start and end parameters: distance 0 at StartParam and 12.5 at
            // EndParam gives a length of 12.5.
            default:
                {
                    var start = curve.StartParam;
                    var end = curve.EndParam;
                    _length = curve.GetDistanceAtParameter(end) - curve.GetDistanceAtParameter(start);
                    break;
                }
        }

        StartPoint = curve.StartPoint.ConvertToICoordinate();
        EndPoint = curve.EndPoint.ConvertToICoordinate();
        // MinPoint is the lowest corner of the curve's bounding box.
        MinPoint = curve.GeometricExtents.MinPoint.ConvertToICoordinate();
    }

    /// <inheritdoc />
    public double Length => _length;

    /// <inheritdoc />
    public double? Area { get; }

    /// <inheritdoc />
    public ICoordinate StartPoint { get; }

    /// <inheritdoc />
    public ICoordinate EndPoint { get; }

    /// <inheritdoc />
    public ICoordinate MinPoint { get; }

    /// <inheritdoc />
    public override IModelItem CreateModelItem(ITransaction transaction)
    {
        // Area picks the type value: a circle or closed polyline yields 2, while lines, arcs, open
        // polylines and other curves yield 1.
        var type = Area.HasValue ? 2 : 1;

        return new ModelItem(AutoCADInterface.Enumerations.ModelItemType.Polyline,
                             Layer,
                             type,
                             null,
                             _length,
                             Area)
        {
            ColorIndex = GetEntityColorIndex(transaction),
            LineType = GetEntityLineTypeName(transaction),
        };
    }

    /// <inheritdoc />
    public ICoordinate GetPointAtDistance(ITransaction transaction, double distance)
    {
        using var nativeCurve = this.Unwrap<Curve>(transaction);

        // The distance is measured along the reopened curve from its start point.
        return nativeCurve.GetPointAtDist(distance).ConvertToICoordinate();
    }

    /// <inheritdoc />
    public ICoordinate GetPerpendicularPoint(ITransaction transaction, ICurve curve, ICoordinate oppositePoint, Units documentUnits)
    {
        // The curve passed in, not this one, supplies the tangent direction, and oppositePoint is
        // expected to lie on it.
        using var nativeCurve = curve.Unwrap<Curve>(transaction);

        try
        {
            if (nativeCurve == null) return null;

            var start = oppositePoint.ConvertToLocalUnits3d(documentUnits, documentUnits);

            // The first derivative at the point's parameter is the tangent direction of the
            // reference curve there.
            var along = nativeCurve.GetFirstDerivative(nativeCurve.GetParameterAtPoint(start));

            // Normalizing and scaling to 5 only guarantees a non-zero direction; the Xline is
            // infinite, so this length does not change the result.
            along = along.GetNormal() * 5;

            // Rotating the tangent 90 degrees about this curve's normal, or about Z when no normal
            // was captured, gives the in-plane perpendicular direction.
            along = along.TransformBy(Matrix3d.Rotation(Math.PI / 2, _normal.IsZeroLength() ? Vector3d.ZAxis : _normal, Point3d.Origin));

            using var xline = new Xline
            {
                BasePoint = start,
                SecondPoint = start + along
            };

            using var cLine = this.Unwrap<Curve>(transaction);

            var points = new Point3dCollection();

            // Intersections are taken with this wrapper's curve, which is the target of the
            // perpendicular.
            xline.IntersectWith(cLine, Intersect.OnBothOperands, points, IntPtr.Zero, IntPtr.Zero);

            if (points.Count > 0)
            {
                var point = points[0];
                // Among several hits, the one nearest to the start point in the XY plane wins, and
                // Z is ignored.
                var min = GeometryHelper.GetDistance2D(start.X, start.Y, point.X, point.Y);

                foreach (Point3d p in points)
                {
                    var dist = GeometryHelper.GetDistance2D(start.X, start.Y, p.X, p.Y);
                    if (dist < min)
                    {
                        point = p;
                        min = dist;
                    }
                }

                return point.ConvertToICoordinate();
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogException(ex, "Unexpected error while creating talud lines: {0}");
            // The exception is logged and then rethrown, so callers still see the failure.
            throw;
        }
        // Null means the perpendicular line never meets this curve.
        return null;
    }
}
