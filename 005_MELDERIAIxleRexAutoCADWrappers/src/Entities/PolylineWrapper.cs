/*
 * Wraps an AutoCAD lightweight polyline. Its vertices are cached as 2D coordinates, and its handle
 * text and area are captured at construction. Join appends other polylines whose start or end lies
 * within 0.01 drawing units of this polyline's current last vertex. It copies their vertices and
 * bulges, erases them, and refreshes the cached coordinates after each merge, so the next search
 * starts from the new end. Coordinates can be converted to meters on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Extensions;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities
{
    public class PolylineWrapper : CurveWrapper, IPolyline
    {
        private readonly Autodesk.AutoCAD.DatabaseServices.Polyline _polyline;

        public PolylineWrapper(Autodesk.AutoCAD.DatabaseServices.Polyline polyline)
            :this(polyline, null)
        {
        }

        public PolylineWrapper(Autodesk.AutoCAD.DatabaseServices.Polyline polyline, IEditor editor)
            : base(polyline, editor)
        {
            // Coordinates is a snapshot: only Join refreshes it, so edits made to the polyline in
            // other ways are not reflected. SpannedArea is fixed at construction and is not
            // updated by Join.
            Coordinates = GetAllVertices(polyline);
            _polyline = polyline;
            DisplayHandle = polyline.Handle.ToString();
            SpannedArea = _polyline.Area;
        }

        public IEnumerable<ICoordinate> Coordinates { get; private set; }
        public bool Closed { get => _polyline.Closed; set => _polyline.Closed = value; }
        public string DisplayHandle { get; }
        public double SpannedArea { get; }

        /// <summary>
        /// Join several polylines
        /// </summary>
        public void Join(ITransaction transaction, IEnumerable<long> joinLineHandles)
        {
            // remainingJoins shrinks as lines are merged. The outer loop runs once per handle, so
            // a chain of up to that many lines can be followed even when they are passed out of
            // order.
            var remainingJoins = joinLineHandles.ToList();
            var count = joinLineHandles.Count();
            // Each pass merges at most one line, because of the break statements. A pass that
            // finds no match still counts, so at most count passes run.
            for (var i = 0; i < count; i++)
            {
                // Only this polyline's end is tested. A line touching its first vertex is never
                // joined.
                var last = Coordinates.Last();
                foreach (var joinLine in remainingJoins)
                {
                    // A failed lookup or cast is swallowed, and the line just stays in
                    // remainingJoins for later passes.
                    try
                    {
                        var line = transaction.GetObjectByHandle<IPolyline>(joinLine, DBObjectOpenMode.ForRead);
                        // The polyline's own handle in the list is skipped, so it is never joined
                        // to itself.
                        if (Handle == line.Handle)
                        {
                            continue;
                        }
                        var joinFirst = line.Coordinates.First();
                        // The 0.01 tolerance is in drawing units and is measured in 2D. For
                        // example, an end at (10, 5) and a start at (10.005, 5) are 0.005 apart,
                        // and they match.
                        if (GeometryHelper.GetDistance2D(last.X, last.Y, joinFirst.X, joinFirst.Y) < 0.01)
                        {
                            // start
                            Join(line, false);
                            // Removing the item during the foreach is safe only because the break
                            // leaves the enumeration straight away.
                            remainingJoins.Remove(joinLine);
                            Coordinates = GetAllVertices(_polyline);
                            break;
                        }
                        var joinLast = line.Coordinates.Last();
                        if (GeometryHelper.GetDistance2D(last.X, last.Y, joinLast.X, joinLast.Y) < 0.01)
                        {
                            //end
                            Join(line, true);
                            remainingJoins.Remove(joinLine);
                            Coordinates = GetAllVertices(_polyline);
                            break;
                        }

                    }
                    catch (System.Exception)
                    {
                        //just continue, might be referencing objects deleted with this edit.
                    }
                }
            }
        }

        /// <summary>
        /// The conversion is lazy and runs again on each enumeration, using the coordinates cached
        /// at that moment.
        /// </summary>
        public IEnumerable<ICoordinate> GetCoordinatesInMeters(Units documentUnits)
        {
            return Coordinates.Select(x => x.ConvertToMeters(documentUnits));
        }

        private IEnumerable<ICoordinate> GetAllVertices(Autodesk.AutoCAD.DatabaseServices.Polyline polyline)
        {
            var coordinates = new List<ICoordinate>();
            for (var i = 0; i < polyline.NumberOfVertices; i++)
            {
                var point = polyline.GetPoint2dAt(i);
                coordinates.Add(new Coordinate(point.X, point.Y));
            }
            return coordinates;
        }

        private void Join(IPolyline joinLine, bool reverseJoinLine)
        {
            // New vertices are appended after the current last index. The touching vertex of the
            // joined line is therefore added as well, next to the existing end.
            var verticeCount = Coordinates.Count();
            // The cast needs the concrete wrapper to reach the AutoCAD object. Any other IPolyline
            // throws here, and the catch in the public Join absorbs it.
            var subPolyline = ((PolylineWrapper)joinLine)._polyline;

            // An erased line contributes nothing.
            if (!subPolyline.IsErased)
            {
                for (var i = 0; i < subPolyline.NumberOfVertices; i++)
                {
                    var newIndex = reverseJoinLine ? subPolyline.NumberOfVertices - i - 1 : i;
                    var point = subPolyline.GetPoint2dAt(newIndex);
                    // When the order is reversed, each segment's bulge comes from the preceding
                    // original vertex and its sign is negated.
                    var bulge = reverseJoinLine
                        ? (newIndex > 0 ? -subPolyline.GetBulgeAt(newIndex - 1) : 0)
                        : subPolyline.GetBulgeAt(newIndex);
                    // Width arguments are 0, so start and end widths are not copied from the
                    // joined line.
                    _polyline.AddVertexAt(verticeCount + i, point, bulge, 0, 0);
                }
                try
                {
                    // Erasing needs the line to be open for write. It was fetched ForRead, so a
                    // failure here is caught, and the vertices have already been appended by then.
                    subPolyline.Erase();
                }
                catch (Exception)
                {
                    //polyline already deleted
                }
            }
        }
    }
}
