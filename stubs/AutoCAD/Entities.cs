// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): entities and curves that keep what is set on them, with real geometry.
using System.Collections;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
        LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18,
        LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50,
        LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    public enum Intersect { OnBothOperands = 0 }

    public struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }

    public class HyperLink : DisposableWrapper
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class HyperLinkCollection : DisposableWrapper, IEnumerable
    {
        internal List<HyperLink> Items = new List<HyperLink>();
        public void Add(HyperLink item) => Items.Add(item);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Entity : DBObject
    {
        internal string _layer = "0";
        internal bool _layerSet;
        internal string _linetype = "ByLayer";
        private HyperLinkCollection _hyperlinks;

        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public int ColorIndex
        {
            get => Color.ColorIndex;
            set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
        }

        public string Layer
        {
            get => _layer;
            set
            {
                if (Database is Database db && !db.Get<LayerTable>(db.Store.LayerTable).Has(value)) throw new Runtime.Exception("eKeyNotFound");
                _layer = value; _layerSet = true;
            }
        }

        public ObjectId LayerId
        {
            get => Database is Database db && db.Get<LayerTable>(db.Store.LayerTable) is LayerTable t && t.Has(_layer) ? t[_layer] : ObjectId.Null;
            set { _layer = ((LayerTableRecord)value.Target ?? throw new Runtime.Exception("eInvalidInput")).Name; _layerSet = true; }
        }

        public string Linetype
        {
            get => _linetype;
            set
            {
                if (Database is Database db && !db.Get<LinetypeTable>(db.Store.LinetypeTable).Has(value)) throw new Runtime.Exception("eKeyNotFound");
                _linetype = value;
            }
        }

        public ObjectId LinetypeId
        {
            get => Database is Database db && db.Get<LinetypeTable>(db.Store.LinetypeTable) is LinetypeTable t && t.Has(_linetype) ? t[_linetype] : ObjectId.Null;
            set => _linetype = ((LinetypeTableRecord)value.Target ?? throw new Runtime.Exception("eInvalidInput")).Name;
        }

        public double LinetypeScale { get; set; } = 1;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public Transparency Transparency { get; set; }
        public HyperLinkCollection Hyperlinks => _hyperlinks ??= new HyperLinkCollection();
        public string BlockName => (OwnerId.Target as BlockTableRecord)?.Name ?? string.Empty;

        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);

        public virtual void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            _layer = db.Get<LayerTableRecord>(db.Store.Clayer)?.Name ?? "0"; _layerSet = true;
            _linetype = "ByLayer";
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            LineWeight = LineWeight.ByLayer;
            LinetypeScale = 1;
        }

        /// <summary>
        /// Does nothing in this stub; in AutoCAD it highlights the entity on screen.
        /// </summary>
        public void Highlight() { }

        // Geometry in world coordinates; null when the entity has none.
        internal virtual IEnumerable<Point3d> ExtentPoints() => null;

        public Extents3d? Bounds => ExtentPoints() is IEnumerable<Point3d> p ? Extents3d.Of(p) : null;

        public Extents3d GeometricExtents => Bounds ?? throw new Runtime.Exception("eNullExtents");

        /// <summary>
        /// Entity types that do not override this keep their geometry unchanged in this stub,
        /// whereas AutoCAD's TransformBy applies the matrix to the entity.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform) { }

        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception("eNotApplicable");

        internal virtual IEnumerable<Segment> Segments() => Enumerable.Empty<Segment>();

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // Arcs and circles are cut into short chords before intersecting, so points found on
            // them lie on a chord rather than exactly on the curve, unlike AutoCAD's exact
            // results. The intersect type and both graphic markers are ignored, so every call acts
            // as OnBothOperands.
            var mine = Segments().SelectMany(s => s.Chords()).ToList();
            var theirs = entityPointer.Segments().SelectMany(s => s.Chords()).ToList();
            foreach (var a in mine)
                foreach (var b in theirs)
                    if (Segment.Intersect(a.Item1, a.Item2, b.Item1, b.Item2) is Point3d p && !points.Any(q => q.DistanceTo(p) < 1e-9))
                        points.Add(p);
        }
    }

    // A straight piece or a circular arc of a curve, in world coordinates.
    internal sealed class Segment
    {
        internal Point3d Start, End, Center;
        internal Vector3d Normal = Vector3d.ZAxis, U, V;
        internal double Radius, Sweep; // Sweep > 0 about Normal; 0 for a line
        internal bool IsArc => Sweep != 0;

        internal static Segment Line(Point3d a, Point3d b) => new Segment { Start = a, End = b };

        internal static Segment Arc(Point3d center, Vector3d normal, double radius, double startAngle, double sweep)
        {
            var plane = new Plane(center, normal);
            var u = plane.XAxis * Math.Cos(startAngle) + plane.YAxis * Math.Sin(startAngle);
            var s = new Segment { Center = center, Normal = plane.Normal, Radius = radius, Sweep = sweep, U = u, V = plane.Normal.CrossProduct(u) };
            s.Start = s.PointAtAngle(0);
            s.End = s.PointAtAngle(sweep);
            return s;
        }

        // A polyline segment with a bulge (tan of a quarter of the included angle, positive counter-clockwise).
        internal static Segment Bulged(Point3d a, Point3d b, double bulge, Vector3d normal)
        {
            if (Math.Abs(bulge) < 1e-12 || a == b) return Line(a, b);
            var theta = 4 * Math.Atan(Math.Abs(bulge));
            var n = bulge > 0 ? normal : -normal;
            var chord = b - a;
            var radius = chord.Length / (2 * Math.Sin(theta / 2));
            var mid = a + chord / 2;
            var toCenter = n.CrossProduct(chord).GetNormal() * (radius * Math.Cos(theta / 2));
            var center = mid + toCenter;
            var u = (a - center).GetNormal();
            var s = new Segment { Center = center, Normal = n.GetNormal(), Radius = radius, Sweep = theta, U = u, V = n.GetNormal().CrossProduct(u), Start = a, End = b };
            return s;
        }

        internal Point3d PointAtAngle(double t) => Center + (U * Math.Cos(t) + V * Math.Sin(t)) * Radius;
        internal double Length => IsArc ? Radius * Sweep : (End - Start).Length;
        internal Point3d PointAtDist(double d) => IsArc ? PointAtAngle(d / Radius) : Start + (End - Start).GetNormal() * d;
        internal Vector3d TangentAtDist(double d) => IsArc ? (V * Math.Cos(d / Radius) - U * Math.Sin(d / Radius)) * Radius : End - Start;

        internal double DistOf(Point3d p)
        {
            if (!IsArc)
            {
                var dir = End - Start;
                var len = dir.Length;
                return len == 0 ? 0 : Math.Max(0, Math.Min(len, (p - Start).DotProduct(dir) / len));
            }
            var v = p - Center;
            var a = Math.Atan2(v.DotProduct(V), v.DotProduct(U));
            if (a < 0) a += 2 * Math.PI;
            if (a > Sweep) a = a - Sweep < 2 * Math.PI - a ? Sweep : 0;
            return a * Radius;
        }

        internal IEnumerable<(Point3d, Point3d)> Chords()
        {
            if (!IsArc) { yield return (Start, End); yield break; }
            int n = Math.Max(8, (int)(Sweep / (Math.PI / 360)));
            for (int i = 0; i < n; i++) yield return (PointAtAngle(Sweep * i / n), PointAtAngle(Sweep * (i + 1) / n));
        }

        internal IEnumerable<Point3d> Points()
        {
            yield return Start;
            if (IsArc) foreach (var c in Chords()) yield return c.Item2;
            else yield return End;
        }

        // Signed area between the chord and the arc, seen from the given normal.
        internal double ArcArea(Vector3d viewNormal) =>
            IsArc ? Math.Sign(Normal.DotProduct(viewNormal)) * Radius * Radius / 2 * (Sweep - Math.Sin(Sweep)) : 0;

        internal Segment Transformed(Matrix3d m)
        {
            if (!IsArc) return Line(Start.TransformBy(m), End.TransformBy(m));
            var u = U.TransformBy(m); var v = V.TransformBy(m);
            var n = u.CrossProduct(v).GetNormal();
            var scale = u.Length;
            return new Segment
            {
                Center = Center.TransformBy(m), Radius = Radius * scale, Sweep = Sweep, Normal = n,
                U = u.GetNormal(), V = n.CrossProduct(u.GetNormal()), Start = Start.TransformBy(m), End = End.TransformBy(m)
            };
        }

        // Area enclosed by the segments (closed by a chord), seen along the normal.
        internal static double AreaOf(List<Segment> segs, Vector3d normal)
        {
            if (segs.Count == 0) return 0;
            var plane = new Plane(Point3d.Origin, normal);
            var pts = segs.Select(s => s.Start).Concat(new[] { segs[segs.Count - 1].End }).Select(p => p.Convert2d(plane)).ToList();
            double sum = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                sum += (a.X * b.Y - b.X * a.Y) / 2;
            }
            return Math.Abs(sum + segs.Sum(s => s.ArcArea(plane.Normal)));
        }

        // Even-odd test of a point against the closed loop, projected along the normal.
        internal static bool Contains(List<Segment> loop, Point3d point, Vector3d normal)
        {
            var plane = new Plane(Point3d.Origin, normal);
            var p = point.Convert2d(plane);
            var inside = false;
            foreach (var (a3, b3) in loop.SelectMany(s => s.Chords()))
            {
                var a = a3.Convert2d(plane); var b = b3.Convert2d(plane);
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        internal static Point3d? Intersect(Point3d p1, Point3d p2, Point3d p3, Point3d p4)
        {
            var d1 = p2 - p1; var d2 = p4 - p3; var r = p3 - p1;
            var cross = d1.CrossProduct(d2);
            var denom = cross.DotProduct(cross);
            if (denom < 1e-24) return null;
            if (Math.Abs(r.DotProduct(cross)) > 1e-9 * Math.Sqrt(denom) * Math.Max(1, r.Length)) return null;
            var t = r.CrossProduct(d2).DotProduct(cross) / denom;
            var u = r.CrossProduct(d1).DotProduct(cross) / denom;
            const double eps = 1e-12;
            if (t < -eps || t > 1 + eps || u < -eps || u > 1 + eps) return null;
            return p1 + d1 * t;
        }
    }

    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get => Segments().First().Start; set => throw new Runtime.Exception("eNotApplicable"); }
        public virtual Point3d EndPoint { get => Segments().Last().End; set => throw new Runtime.Exception("eNotApplicable"); }
        public virtual bool Closed { get => false; set { } }
        public virtual double StartParam => 0;
        public virtual double EndParam => Segments().Count();
        internal double TotalLength => Segments().Sum(s => s.Length);
        internal override IEnumerable<Point3d> ExtentPoints() => Segments().Any() ? Segments().SelectMany(s => s.Points()) : null;
        internal virtual Vector3d PlaneNormal => Vector3d.ZAxis;

        // Parameter i + f lies on segment i at fraction f of its length.
        internal virtual double DistAtParam(double param)
        {
            var segs = Segments().ToList();
            if (param < StartParam - 1e-9 || param > EndParam + 1e-9) throw new Runtime.Exception("eInvalidInput");
            var i = Math.Min((int)Math.Floor(param), segs.Count - 1);
            return segs.Take(i).Sum(s => s.Length) + (param - i) * segs[i].Length;
        }

        internal virtual double ParamAtDist(double dist)
        {
            var segs = Segments().ToList();
            for (int i = 0; i < segs.Count; i++)
            {
                if (dist <= segs[i].Length + 1e-12 || i == segs.Count - 1)
                    return i + (segs[i].Length == 0 ? 0 : Math.Min(1, dist / segs[i].Length));
                dist -= segs[i].Length;
            }
            return 0;
        }

        public double GetDistanceAtParameter(double value) => DistAtParam(value);

        public Point3d GetPointAtDist(double value)
        {
            if (value < -1e-9 || value > TotalLength + 1e-9) throw new Runtime.Exception("eInvalidInput");
            foreach (var s in Segments())
            {
                if (value <= s.Length + 1e-12) return s.PointAtDist(Math.Min(value, s.Length));
                value -= s.Length;
            }
            return EndPoint;
        }

        public double GetParameterAtPoint(Point3d point)
        {
            double best = double.MaxValue, bestDist = 0, before = 0;
            foreach (var s in Segments())
            {
                var d = s.DistOf(point);
                var miss = s.PointAtDist(d).DistanceTo(point);
                if (miss < best - 1e-12) { best = miss; bestDist = before + d; }
                before += s.Length;
            }
            if (best > 1e-6) throw new Runtime.Exception("eInvalidInput");
            return ParamAtDist(bestDist);
        }

        public Vector3d GetFirstDerivative(double value)
        {
            var dist = DistAtParam(value);
            var segs = Segments().ToList();
            for (int i = 0; i < segs.Count; i++)
            {
                if (dist <= segs[i].Length + 1e-12 || i == segs.Count - 1) return segs[i].TangentAtDist(Math.Min(dist, segs[i].Length));
                dist -= segs[i].Length;
            }
            throw new Runtime.Exception("eInvalidInput");
        }

        public virtual double Area => Segment.AreaOf(Segments().ToList(), PlaneNormal);
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        private Point3d _start, _end;
        public override Point3d StartPoint { get => _start; set => _start = value; }
        public override Point3d EndPoint { get => _end; set => _end = value; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d Delta => _end - _start;
        public double Length => Delta.Length;
        public override double EndParam => Length;
        internal override double DistAtParam(double param) => param;
        internal override double ParamAtDist(double dist) => dist;
        public override double Area => 0;
        internal override IEnumerable<Segment> Segments() { yield return Segment.Line(_start, _end); }
        public override void TransformBy(Matrix3d m) { _start = _start.TransformBy(m); _end = _end.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); }
    }

    public class Xline : Curve
    {
        public Point3d BasePoint { get; set; }
        public Point3d SecondPoint { get => BasePoint + UnitDir; set => UnitDir = (value - BasePoint).GetNormal(); }
        public Vector3d UnitDir { get; set; } = Vector3d.XAxis;
        /// <summary>
        /// An Xline is unbounded in AutoCAD; this stub treats it as a segment running 1e9 units
        /// each way from BasePoint for lengths, parameters and intersections.
        /// </summary>
        internal override IEnumerable<Segment> Segments() { yield return Segment.Line(BasePoint - UnitDir * 1e9, BasePoint + UnitDir * 1e9); }
        internal override IEnumerable<Point3d> ExtentPoints() => null;
        public override void TransformBy(Matrix3d m) { var s = SecondPoint.TransformBy(m); BasePoint = BasePoint.TransformBy(m); SecondPoint = s; }
    }

    public class Circle : Curve
    {
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Circumference => 2 * Math.PI * Radius;
        public override bool Closed => true;
        public override double EndParam => 2 * Math.PI;
        internal override double DistAtParam(double param) => param * Radius;
        internal override double ParamAtDist(double dist) => dist / Radius;
        internal override Vector3d PlaneNormal => Normal;
        public override double Area => Math.PI * Radius * Radius;
        internal override IEnumerable<Segment> Segments() { yield return Segment.Arc(Center, Normal, Radius, 0, 2 * Math.PI); }
        public override void TransformBy(Matrix3d m) { Radius *= m.ScaleFactor; Center = Center.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); }
    }

    public class Arc : Curve
    {
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        private double _start, _end;
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double StartAngle { get => _start; set => _start = Norm(value); }
        public double EndAngle { get => _end; set => _end = Norm(value); }
        private static double Norm(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        public double TotalAngle => _end > _start ? _end - _start : _end - _start + 2 * Math.PI;
        public double Length => Radius * TotalAngle;
        public override double StartParam => _start;
        public override double EndParam => _start + TotalAngle;
        internal override double DistAtParam(double param) => (param - _start) * Radius;
        internal override double ParamAtDist(double dist) => _start + dist / Radius;
        internal override Vector3d PlaneNormal => Normal;
        internal override IEnumerable<Segment> Segments() { yield return Segment.Arc(Center, Normal, Radius, _start, TotalAngle); }
        public override void TransformBy(Matrix3d m)
        {
            var s = Segments().First().Transformed(m);
            var plane = new Plane(s.Center, s.Normal);
            Center = s.Center; Normal = s.Normal; Radius = s.Radius;
            _start = (s.Start - s.Center).AngleOnPlane(plane);
            _end = Norm(_start + s.Sweep);
        }
    }

    public class Polyline : Curve
    {
        internal List<Point2d> Vertices = new List<Point2d>();
        internal List<double> Bulges = new List<double>();
        internal List<double> StartWidths = new List<double>();
        internal List<double> EndWidths = new List<double>();
        private bool _closed;

        public Polyline() { }

        public override bool Closed { get => _closed; set => _closed = value; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => Vertices.Count;
        public double Length => TotalLength;
        internal override Vector3d PlaneNormal => Normal;
        public override double EndParam => Segments().Count();

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > Vertices.Count) throw new Runtime.Exception("eInvalidIndex");
            Vertices.Insert(index, pt); Bulges.Insert(index, bulge); StartWidths.Insert(index, startWidth); EndWidths.Insert(index, endWidth);
        }

        public Point2d GetPoint2dAt(int index) => index >= 0 && index < Vertices.Count ? Vertices[index] : throw new Runtime.Exception("eInvalidIndex");
        public double GetBulgeAt(int index) => index >= 0 && index < Bulges.Count ? Bulges[index] : throw new Runtime.Exception("eInvalidIndex");

        private Matrix3d Ecs => Matrix3d.AlignCoordinateSystem(new CoordinateSystem3d(Point3d.Origin + Normal * Elevation, new Plane(Point3d.Origin, Normal).XAxis, new Plane(Point3d.Origin, Normal).YAxis));
        private Point3d ToWorld(Point2d p) => new Point3d(p.X, p.Y, 0).TransformBy(Ecs);

        public override Point3d StartPoint
        {
            get => Vertices.Count == 0 ? throw new Runtime.Exception("eDegenerateGeometry") : ToWorld(Vertices[0]);
            set => Vertices[0] = value.TransformBy(Ecs.Inverse()) is var p ? new Point2d(p.X, p.Y) : default;
        }

        public override Point3d EndPoint
        {
            get => Vertices.Count == 0 ? throw new Runtime.Exception("eDegenerateGeometry") : _closed ? ToWorld(Vertices[0]) : ToWorld(Vertices[Vertices.Count - 1]);
            set => Vertices[Vertices.Count - 1] = value.TransformBy(Ecs.Inverse()) is var p ? new Point2d(p.X, p.Y) : default;
        }

        internal override IEnumerable<Segment> Segments()
        {
            var n = Vertices.Count;
            var count = _closed ? n : n - 1;
            for (int i = 0; i < count; i++)
                yield return Segment.Bulged(ToWorld(Vertices[i]), ToWorld(Vertices[(i + 1) % n]), Bulges[i], Normal);
        }

        internal override IEnumerable<Point3d> ExtentPoints() =>
            Vertices.Count == 1 ? new[] { ToWorld(Vertices[0]) } : base.ExtentPoints();

        public override void TransformBy(Matrix3d m)
        {
            var world = Vertices.Select(ToWorld).ToList();
            var newNormal = Normal.TransformBy(m).GetNormal();
            var mirrored = newNormal.DotProduct(Normal.TransformBy(m)) < 0;
            Normal = newNormal;
            var first = world.Count > 0 ? world[0].TransformBy(m) : Point3d.Origin;
            var plane = new Plane(Point3d.Origin, Normal);
            Elevation = (first - Point3d.Origin).DotProduct(Normal);
            var inv = Ecs.Inverse();
            Vertices = world.Select(p => p.TransformBy(m).TransformBy(inv)).Select(p => new Point2d(p.X, p.Y)).ToList();
            var scale = m.ScaleFactor;
            StartWidths = StartWidths.Select(w => w * scale).ToList();
            EndWidths = EndWidths.Select(w => w * scale).ToList();
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var s in Segments())
            {
                Entity e;
                if (s.IsArc)
                {
                    var plane = new Plane(s.Center, s.Normal);
                    var a = (s.Start - s.Center).AngleOnPlane(plane);
                    e = new Arc(s.Center, s.Normal, s.Radius, a, a + s.Sweep);
                }
                else e = new Line(s.Start, s.End);
                CopyCommon(this, e);
                entitySet.Add(e);
            }
        }

        internal static void CopyCommon(Entity from, Entity to)
        {
            to.Color = from.Color; to.LineWeight = from.LineWeight; to.LinetypeScale = from.LinetypeScale;
            to.Db = null;
            to._layer = from._layer; to._layerSet = true; to._linetype = from._linetype;
        }
    }

    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d(Point3d point) { Position = point; }
        public Point3d Position { get; set; }
        public override void TransformBy(Matrix3d m) => Position = Position.TransformBy(m);
    }

    public class Polyline3d : Curve
    {
        internal List<Point3d> VertexList = new List<Point3d>();
        private bool _closed;
        public override bool Closed { get => _closed; set => _closed = value; }

        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            VertexList.Add(vertexToAppend.Position);
            return Db == null ? ObjectId.Null : Db.Register(vertexToAppend, ObjectId);
        }

        internal override IEnumerable<Segment> Segments()
        {
            var n = VertexList.Count;
            var count = _closed ? n : n - 1;
            for (int i = 0; i < count; i++) yield return Segment.Line(VertexList[i], VertexList[(i + 1) % n]);
        }

        internal override Vector3d PlaneNormal
        {
            get
            {
                // Newell's method gives the normal of the best-fitting plane.
                double x = 0, y = 0, z = 0;
                for (int i = 0; i < VertexList.Count; i++)
                {
                    var a = VertexList[i]; var b = VertexList[(i + 1) % VertexList.Count];
                    x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
                }
                var n = new Vector3d(x, y, z);
                return n.Length < 1e-12 ? Vector3d.ZAxis : n.GetNormal();
            }
        }

        public override void TransformBy(Matrix3d m) => VertexList = VertexList.Select(p => p.TransformBy(m)).ToList();
    }

    public class Leader : Curve
    {
        internal List<Point3d> Points = new List<Point3d>();
        public string DimensionStyleName { get; set; } = "Standard";
        internal override IEnumerable<Segment> Segments()
        {
            for (int i = 0; i + 1 < Points.Count; i++) yield return Segment.Line(Points[i], Points[i + 1]);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Points.Count == 0 ? null : Points;
        public override void TransformBy(Matrix3d m) => Points = Points.Select(p => p.TransformBy(m)).ToList();
    }

}
