// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): hatches, dimensions, multileaders, styles, layouts, images, meshes.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1 }
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }

    public class Hatch : Entity
    {
        internal List<HatchLoopTypes> LoopTypes = new List<HatchLoopTypes>();
        internal List<List<Segment>> Loops = new List<List<Segment>>();
        internal List<ObjectId> Boundaries = new List<ObjectId>();

        public string PatternName { get; private set; } = "SOLID";
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        public double PatternScale { get; set; } = 1;
        public double PatternSpace { get; set; } = 1;
        public double PatternAngle { get; set; }
        public bool Associative { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        public void SetHatchPattern(HatchPatternType patType, string patName)
        {
            if (string.IsNullOrEmpty(patName) && patType != HatchPatternType.UserDefined) throw new Runtime.Exception("eInvalidInput");
            PatternType = patType;
            PatternName = patType == HatchPatternType.UserDefined ? "_USER" : patName.ToUpperInvariant();
        }

        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var segments = new List<Segment>();
            foreach (ObjectId id in dbObjIds)
            {
                var curve = id.Target as Entity ?? throw new Runtime.Exception("eInvalidInput");
                segments.AddRange(curve.Segments());
                Boundaries.Add(id);
            }
            if (segments.Count == 0) throw new Runtime.Exception("eInvalidInput");
            var first = segments[0].Start; var last = segments[segments.Count - 1].End;
            if (first.DistanceTo(last) > 1e-6 && !(segments.Count == 1 && segments[0].IsArc && Math.Abs(segments[0].Sweep - 2 * Math.PI) < 1e-9))
                segments.Add(Segment.Line(last, first));
            LoopTypes.Add(loopType);
            Loops.Add(segments);
        }

        /// <summary>
        /// This stub only checks that at least one loop has been appended and builds no pattern
        /// lines; AutoCAD's EvaluateHatch computes the hatch geometry from the loops and pattern.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            if (Loops.Count == 0) throw new Runtime.Exception("eInvalidInput");
        }

        // Loops nested an even number of times are filled, the others are holes.
        public double Area
        {
            get
            {
                if (Loops.Count == 0) throw new Runtime.Exception("eAmbiguousOutput");
                double area = 0;
                for (int i = 0; i < Loops.Count; i++)
                {
                    var depth = Enumerable.Range(0, Loops.Count).Count(j => j != i && Segment.Contains(Loops[j], Loops[i][0].PointAtDist(Loops[i][0].Length / 2), Normal));
                    area += (depth % 2 == 0 ? 1 : -1) * Segment.AreaOf(Loops[i], Normal);
                }
                return Math.Abs(area);
            }
        }

        internal override IEnumerable<Segment> Segments() => Loops.SelectMany(l => l);
        internal override IEnumerable<Point3d> ExtentPoints() => Loops.Count == 0 ? null : Segments().SelectMany(s => s.Points());

        public override void TransformBy(Matrix3d m)
        {
            Loops = Loops.Select(l => l.Select(s => s.Transformed(m)).ToList()).ToList();
            PatternScale *= m.ScaleFactor;
            Normal = Normal.TransformBy(m).GetNormal();
        }
    }

    public abstract class Dimension : Entity
    {
        private ObjectId _style;
        public string DimensionStyleName
        {
            get => (_style.Target as DimStyleTableRecord)?.Name ?? string.Empty;
            set
            {
                var db = Database;
                var table = db.Get<DimStyleTable>(db.Store.DimStyleTable);
                _style = table[value];
            }
        }
        public string DimensionText { get; set; } = string.Empty;

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db != null) _style = db.Dimstyle;
        }
    }

    public enum ContentType { MTextContent = 2 }
    public enum DrawMLeaderOrderType { DrawLeaderFirst = 1 }
    public enum LeaderDirectionType { LeftLeader = 1 }
    public enum LeaderType { StraightLeader = 1 }
    public enum AngleConstraint { Degrees060 = 4 }
    public enum TextAttachmentType
    {
        AttachmentMiddle = 2, AttachmentBottomLine = 5
    }

    public class MLeader : Entity
    {
        internal List<Point3d> LeaderPoints = new List<Point3d>();
        public ObjectId MLeaderStyle { get; set; }
        public MText MText { get; set; }

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db != null) MLeaderStyle = db.MLeaderstyle;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var points = LeaderPoints.Concat(MText?.ExtentPoints() ?? Enumerable.Empty<Point3d>()).ToList();
            return points.Count == 0 ? null : points;
        }

        public override void TransformBy(Matrix3d m)
        {
            LeaderPoints = LeaderPoints.Select(p => p.TransformBy(m)).ToList();
            MText?.TransformBy(m);
        }
    }

    public class MLeaderStyle : DBObject
    {
        internal TextAttachmentType LeftAttachment = TextAttachmentType.AttachmentMiddle, RightAttachment = TextAttachmentType.AttachmentMiddle;
        public string Name { get; set; } = string.Empty;
        public double ArrowSize { get; set; } = 4;
        public ObjectId ArrowSymbolId { get; set; }
        public double BreakSize { get; set; } = 3.75;
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public double DoglegLength { get; set; } = 8;
        public DrawMLeaderOrderType DrawMLeaderOrderType { get; set; }
        public bool EnableDogleg { get; set; } = true;
        public bool EnableFrameText { get; set; }
        public bool EnableLanding { get; set; } = true;
        public AngleConstraint FirstSegmentAngleConstraint { get; set; }
        public double LandingGap { get; set; } = 2;
        public LeaderType LeaderLineType { get; set; } = LeaderType.StraightLeader;
        public int MaxLeaderSegmentsPoints { get; set; } = 2;
        public double Scale { get; set; } = 1;
        public bool TextAlignAlwaysLeft { get; set; }
        public double TextHeight { get; set; } = 4;
        public ObjectId TextStyleId { get; set; }

        public void SetTextAttachmentType(TextAttachmentType type, LeaderDirectionType leaderDirection)
        {
            if (leaderDirection == LeaderDirectionType.LeftLeader) LeftAttachment = type; else RightAttachment = type;
        }

        public ObjectId PostMLeaderStyleToDb(Database db, string styleName)
        {
            Name = styleName;
            if (TextStyleId.IsNull) TextStyleId = db.Textstyle;
            return db.Get<DBDictionary>(db.MLeaderStyleDictionaryId).SetAt(styleName, this);
        }
    }

    public class DimStyleTableRecord : SymbolTableRecord
    {
        public int Dimadec { get; set; }
        public double Dimasz { get; set; } = 2.5;
        public int Dimatfit { get; set; } = 3;
        public ObjectId Dimblk { get; set; }
        public double Dimcen { get; set; } = 2.5;
        public int Dimdec { get; set; } = 2;
        public double Dimdle { get; set; }
        public double Dimdli { get; set; } = 3.75;
        public double Dimexe { get; set; } = 1.25;
        public double Dimexo { get; set; } = 0.625;
        public double Dimfxlen { get; set; } = 1;
        public bool DimfxlenOn { get; set; }
        public double Dimgap { get; set; } = 0.625;
        public double Dimjogang { get; set; } = Math.PI / 4;
        public ObjectId Dimldrblk { get; set; }
        public double Dimscale { get; set; } = 1;
        public int Dimtad { get; set; } = 1;
        public int Dimtdec { get; set; } = 2;
        public int Dimtfill { get; set; }
        public bool Dimtih { get; set; }
        public int Dimtmove { get; set; }
        public bool Dimtoh { get; set; }
        public double Dimtxt { get; set; } = 2.5;
        public ObjectId Dimtxsty { get; set; }
    }

    public class TableStyle : DBObject
    {
        internal Dictionary<int, ObjectId> TextStyles = new Dictionary<int, ObjectId>();
        internal Dictionary<int, double> TextHeights = new Dictionary<int, double>();
        internal Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public double HorizontalCellMargin { get; set; } = 1.5;
        public double VerticalCellMargin { get; set; } = 1.5;

        // rowTypes is a mask: 1 data, 2 title, 4 header.
        private void Each(int rowTypes, Action<int> set) { foreach (var t in new[] { 1, 2, 4 }) if ((rowTypes & t) != 0) set(t); }
        public void SetTextStyle(ObjectId id, int rowTypes) => Each(rowTypes, t => TextStyles[t] = id);
        public void SetTextHeight(double height, int rowTypes) => Each(rowTypes, t => TextHeights[t] = height);
        public void SetColor(Color color, int rowTypes) => Each(rowTypes, t => Colors[t] = color);
    }

    public class Layout : DBObject
    {
        public string LayoutName { get; set; } = string.Empty;
        public int TabOrder { get; set; }
        public ObjectId BlockTableRecordId { get; set; }
    }

    public enum ClipBoundaryType { Poly = 2 }

    public class Image : Entity { }

    public class RasterImage : Image
    {
        internal ObjectId DefId;
        internal Point2dCollection Clip;
        public ObjectId ImageDefId { get => DefId; set => DefId = value; }
        public CoordinateSystem3d Orientation { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public double Rotation { get; set; }
        public bool ImageTransparency { get; set; }
        public bool IsClipped => Clip != null;

        /// <summary>
        /// The type argument is ignored, so any list of two or more points is stored as given,
        /// while AutoCAD reads a rectangular boundary from two corners and a polygonal one from the
        /// listed vertices.
        /// </summary>
        public void SetClipBoundary(ClipBoundaryType type, Point2dCollection value)
        {
            if (value == null || value.Count < 2) throw new Runtime.Exception("eInvalidInput");
            Clip = new Point2dCollection(value);
        }

        public void AssociateRasterDef(RasterImageDef imageDef) => DefId = imageDef.ObjectId;

        // Pixel (0,0) is the top-left corner; model space spans Orientation's axes from its origin.
        public Matrix3d PixelToModelTransform
        {
            get
            {
                var size = (DefId.Target as RasterImageDef)?.Size ?? new Vector2d(1, 1);
                var o = Orientation;
                var u = o.Xaxis / size.X; var v = o.Yaxis / size.Y; var n = o.Xaxis.CrossProduct(o.Yaxis).GetNormal();
                var top = o.Origin + o.Yaxis;
                return new Matrix3d(new double[]
                {
                    u.X, -v.X, n.X, top.X,
                    u.Y, -v.Y, n.Y, top.Y,
                    u.Z, -v.Z, n.Z, top.Z,
                    0, 0, 0, 1
                });
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var o = Orientation;
            return new[] { o.Origin, o.Origin + o.Xaxis, o.Origin + o.Xaxis + o.Yaxis, o.Origin + o.Yaxis };
        }

        public override void TransformBy(Matrix3d m)
        {
            var o = Orientation;
            Orientation = new CoordinateSystem3d(o.Origin.TransformBy(m), o.Xaxis.TransformBy(m), o.Yaxis.TransformBy(m));
        }
    }

    public class RasterImageDef : DBObject
    {
        public string SourceFileName { get; set; } = string.Empty;
        public Vector2d Size { get; private set; } = new Vector2d(1, 1);

        /// <summary>
        /// Only the pixel size is read from the file here; AutoCAD also loads the image data
        /// itself.
        /// </summary>
        public void Load()
        {
            // A relative path is found from the folder of the drawing that holds the definition.
            var path = Path.IsPathRooted(SourceFileName) || string.IsNullOrEmpty(Database?.Filename) ? SourceFileName : Path.Combine(Path.GetDirectoryName(Database.Filename), SourceFileName);
            if (!File.Exists(path)) throw new Runtime.Exception("eFileNotFound");
            Size = ReadPixelSize(path);
        }

        // Width and height from the file header (PNG, JPEG, BMP, GIF).
        private static Vector2d ReadPixelSize(string path)
        {
            var b = File.ReadAllBytes(path);
            int Be16(int i) => b[i] << 8 | b[i + 1];
            int Be32(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') return new Vector2d(Be32(16), Be32(20));
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I') return new Vector2d(b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b.Length > 26 && b[0] == 'B' && b[1] == 'M') return new Vector2d(BitConverter.ToInt32(b, 18), Math.Abs(BitConverter.ToInt32(b, 22)));
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                for (int i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    var marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) return new Vector2d(Be16(i + 7), Be16(i + 5));
                    i += 2 + Be16(i + 2);
                }
            throw new Runtime.Exception("eInvalidInput");
        }

        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = database.Get<DBDictionary>(database.NamedObjectsDictionaryId);
            return nod.Contains("ACAD_IMAGE_DICT") ? nod.GetAt("ACAD_IMAGE_DICT") : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            var existing = GetImageDictionary(database);
            if (!existing.IsNull) return existing;
            return database.Get<DBDictionary>(database.NamedObjectsDictionaryId).SetAt("ACAD_IMAGE_DICT", new DBDictionary());
        }
    }

    // ---- surfaces and meshes ----
    public class EdgeRef : Runtime.DisposableWrapper
    {
        internal readonly List<Point3d> Points;
        public EdgeRef(Curve curve)
        {
            var segs = curve.Segments().ToList();
            Points = segs.SelectMany(s => s.Chords().Select(c => c.Item1)).ToList();
            if (segs.Count > 0 && !curve.Closed) Points.Add(segs[segs.Count - 1].End);
        }
    }

    public class PathRef : Runtime.DisposableWrapper
    {
        internal readonly EdgeRef[] Edges;
        public PathRef(EdgeRef[] edges) { Edges = edges; }
    }

    public class Surface : Entity
    {
        internal List<Point3d> Boundary = new List<Point3d>();
        public int UIsoLineDensity { get; set; }
        public int VIsoLineDensity { get; set; }

        /// <summary>
        /// The constraint ids, continuity and bulge arguments are ignored, so the surface is only
        /// the chained edge points; AutoCAD uses them to shape the patch.
        /// </summary>
        public static Surface CreatePatchSurface(PathRef pathRef, ObjectIdCollection constraintIds, int continuity, double bulge)
        {
            var points = pathRef.Edges.SelectMany(e => e.Points).ToList();
            if (points.Count < 3) throw new Runtime.Exception("eInvalidInput");
            return new Surface { Boundary = points };
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Boundary.Count == 0 ? null : Boundary;
        public override void TransformBy(Matrix3d m) => Boundary = Boundary.Select(p => p.TransformBy(m)).ToList();
    }

    public struct MeshFaceterData
    {
        public double FaceterMaxEdgeLength { get; set; }
        public int FaceterMeshType { get; set; }
    }

    public sealed class MeshDataCollection
    {
        internal MeshDataCollection(Point3dCollection vertices, Int32Collection faces) { VertexArray = vertices; FaceArray = faces; }
        public Point3dCollection VertexArray { get; }
        public Int32Collection FaceArray { get; }
    }

    public class SubDMesh : Entity
    {
        internal List<Point3d> Vertices = new List<Point3d>();
        internal List<int> Faces = new List<int>();

        /// <summary>
        /// The smoothing level is ignored in this stub, while AutoCAD applies it to the mesh.
        /// </summary>
        public void SetSubDMesh(Point3dCollection vertexArray, Int32Collection indexArray, int smoothLevel)
        {
            Vertices = vertexArray.ToList(); Faces = indexArray.ToList();
        }

        // Triangulates a patch surface by ear clipping in its best-fit plane.
        public static MeshDataCollection GetObjectMesh(Entity entity, MeshFaceterData faceter)
        {
            var points = (entity as Surface)?.Boundary ?? throw new Runtime.Exception("eNotApplicable");
            if (points.Count > 3 && points[0] == points[points.Count - 1]) points = points.Take(points.Count - 1).ToList();
            var poly = new Polyline3d();
            poly.VertexList.AddRange(points);
            var plane = new Plane(points[0], poly.PlaneNormal);
            var flat = points.Select(p => p.Convert2d(plane)).ToList();
            var index = Enumerable.Range(0, flat.Count).ToList();
            double signed = 0;
            for (int i = 0; i < flat.Count; i++) { var a = flat[i]; var b = flat[(i + 1) % flat.Count]; signed += a.X * b.Y - b.X * a.Y; }
            if (signed < 0) index.Reverse();
            double Cross(Point2d o, Point2d a, Point2d b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            var faces = new Int32Collection();
            while (index.Count > 3)
            {
                var cut = false;
                for (int i = 0; i < index.Count && !cut; i++)
                {
                    int ia = index[(i + index.Count - 1) % index.Count], ib = index[i], ic = index[(i + 1) % index.Count];
                    Point2d a = flat[ia], b = flat[ib], c = flat[ic];
                    if (Cross(a, b, c) <= 1e-12) continue;
                    if (index.Any(k => k != ia && k != ib && k != ic && Cross(a, b, flat[k]) >= 0 && Cross(b, c, flat[k]) >= 0 && Cross(c, a, flat[k]) >= 0)) continue;
                    faces.AddRange(new[] { 3, ia, ib, ic });
                    index.RemoveAt(i);
                    cut = true;
                }
                if (!cut) { faces.AddRange(new[] { 3, index[0], index[1], index[2] }); index.RemoveAt(1); }
            }
            faces.AddRange(new[] { 3, index[0], index[1], index[2] });
            return new MeshDataCollection(new Point3dCollection(points), faces);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Vertices.Count == 0 ? null : Vertices;
        public override void TransformBy(Matrix3d m) => Vertices = Vertices.Select(p => p.TransformBy(m)).ToList();
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    public abstract class Filter : DBObject { }

    public struct SpatialFilterDefinition
    {
        /// <summary>
        /// Every argument is dropped here, so the definition keeps nothing; AutoCAD's definition
        /// stores the boundary, normal, elevation, clip distances and enabled flag.
        /// </summary>
        public SpatialFilterDefinition(Geometry.Point2dCollection points, Geometry.Vector3d normal, double elevation, double frontClip, double backClip, bool enabled)
        {
        }
    }

    public class SpatialFilter : Filter
    {
        public SpatialFilterDefinition Definition { get; set; }
    }
}
