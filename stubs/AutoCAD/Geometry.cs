// Stand-in for AutoCAD (Autodesk.AutoCAD.Geometry): points, vectors, matrices and collections with real math.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
        public bool Equals(Point2d o) => Math.Abs(X - o.X) < 1e-10 && Math.Abs(Y - o.Y) < 1e-10;
        public override bool Equals(object obj) => obj is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31);
        public override string ToString() => $"({X},{Y})";
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public static Vector2d operator /(Vector2d v, double d) => new Vector2d(v.X / d, v.Y / d);
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point2d Convert2d(Plane plane)
        {
            var v = this - plane.PointOnPlane;
            return new Point2d(v.DotProduct(plane.XAxis), v.DotProduct(plane.YAxis));
        }
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public bool Equals(Point3d o) => Math.Abs(X - o.X) < 1e-10 && Math.Abs(Y - o.Y) < 1e-10 && Math.Abs(Z - o.Z) < 1e-10;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        /// <summary>
        /// The length is compared with exactly zero, unlike AutoCAD, which compares it with the
        /// global tolerance.
        /// </summary>
        public bool IsZeroLength() => Length == 0;
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : this / l; }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);
        public double AngleOnPlane(Plane plane)
        {
            var a = Math.Atan2(DotProduct(plane.YAxis), DotProduct(plane.XAxis));
            return a < 0 ? a + 2 * Math.PI : a;
        }
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = xAxis.CrossProduct(yAxis).GetNormal();
        }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
    }

    public struct Matrix3d
    {
        /// <summary>
        /// A default-constructed matrix has no array, so the indexer reads it as identity.
        /// </summary>
        private readonly double[] _m; // row-major 4x4; null means identity

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("16 values expected");
            _m = (double[])data.Clone();
        }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public double this[int row, int column] => _m == null ? (row == column ? 1 : 0) : _m[row * 4 + column];

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        internal static Matrix3d Scaling(Scale3d s) =>
            new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new double[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1
            };
            var rot = new Matrix3d(r);
            return Displacement(center - Point3d.Origin) * rot * Displacement(Point3d.Origin - center);
        }

        internal static Matrix3d AlignCoordinateSystem(CoordinateSystem3d cs) =>
            new Matrix3d(new double[]
            {
                cs.Xaxis.X, cs.Yaxis.X, cs.Zaxis.X, cs.Origin.X,
                cs.Xaxis.Y, cs.Yaxis.Y, cs.Zaxis.Y, cs.Origin.Y,
                cs.Xaxis.Z, cs.Yaxis.Z, cs.Zaxis.Z, cs.Origin.Z,
                0, 0, 0, 1
            });

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++) sum += a[i, k] * b[k, j];
                    r[i * 4 + j] = sum;
                }
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) { a[i, j] = this[i, j]; a[i, j + 4] = i == j ? 1 : 0; }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-15) throw new Runtime.Exception("eNotInvertible");
                for (int j = 0; j < 8; j++) { var tmp = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = tmp; }
                var d = a[col, col];
                for (int j = 0; j < 8; j++) a[col, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    var f = a[r, col];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[col, j];
                }
            }
            var res = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) res[i * 4 + j] = a[i, j + 4];
            return new Matrix3d(res);
        }

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
                new Vector3d(this[0, 0], this[1, 0], this[2, 0]), new Vector3d(this[0, 1], this[1, 1], this[2, 1]));

        internal Point3d Apply(Point3d p) => new Point3d(
            this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3],
            this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3],
            this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3]);

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);

        // Uniform scale factor of the matrix (length of a transformed unit vector).
        internal double ScaleFactor => Apply(Vector3d.XAxis).Length;
    }

    public class Plane : IDisposable
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }

        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
            // Arbitrary axis algorithm: the X axis follows from the normal alone.
            var n = Normal;
            var x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
                ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n);
            XAxis = x.GetNormal();
            YAxis = n.CrossProduct(XAxis).GetNormal();
        }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
        internal Vector3d XAxis { get; }
        internal Vector3d YAxis { get; }
        /// <summary>
        /// Empty body, like the collections' Dispose below: these objects hold no native memory
        /// here, unlike AutoCAD, where disposing them frees it.
        /// </summary>
        public void Dispose() { }
    }

    public class CircularArc3d : IDisposable
    {
        public CircularArc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            var a = p2 - p1; var b = p3 - p1;
            var n = a.CrossProduct(b);
            if (n.Length < 1e-12) throw new Runtime.Exception("eInvalidInput");
            // Circumcentre of the three points.
            var nn = n.DotProduct(n);
            var c = (b.CrossProduct(n) * a.DotProduct(a) + n.CrossProduct(a) * b.DotProduct(b)) / (2 * nn);
            Center = p1 + c;
            Radius = c.Length;
            Normal = n.GetNormal();
            ReferenceVector = (p1 - Center).GetNormal();
            StartAngle = 0;
            var plane = new Plane(Center, Normal);
            var a1 = (p1 - Center).AngleOnPlane(plane);
            var a3 = (p3 - Center).AngleOnPlane(plane);
            var sweep = a3 - a1;
            if (sweep <= 0) sweep += 2 * Math.PI;
            EndAngle = sweep;
        }

        public Point3d Center { get; }
        public double Radius { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public void Dispose() { }
    }

    public class Point2dCollection : List<Point2d>, IDisposable
    {
        public Point2dCollection() { }
        public Point2dCollection(IEnumerable<Point2d> points) : base(points) { }
        public void Dispose() { }
    }

    public class Point3dCollection : List<Point3d>, IDisposable
    {
        public Point3dCollection() { }
        public Point3dCollection(IEnumerable<Point3d> points) : base(points) { }
        public void Dispose() { }
    }

    public class Int32Collection : List<int>, IDisposable
    {
        public void Dispose() { }
    }
}
