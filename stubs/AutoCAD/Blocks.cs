// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): block definitions, block references with attributes, texts and tables.
using System.Collections;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        /// <summary>
        /// Only two of AutoCAD's nine attachment points are defined in this stub.
        /// </summary>
        TopLeft = 1, MiddleCenter = 5
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator, IDisposable
    {
        private readonly List<ObjectId> _ids;
        private int _index = -1;
        internal BlockTableRecordEnumerator(IEnumerable<ObjectId> ids) { _ids = ids.ToList(); }
        public ObjectId Current => _ids[_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_index < _ids.Count;
        public void Reset() => _index = -1;
        public void Dispose() { }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal List<long> EntityHandles = new List<long>();
        internal long DrawOrderHandle;
        internal Database XrefDatabase;

        public Point3d Origin { get; set; }
        public UnitsValue Units { get; set; }
        public string PathName { get; set; } = string.Empty;
        public ObjectId LayoutId { get; set; }
        public bool IsLayout => !LayoutId.IsNull;
        public bool IsAnonymous => Name != null && Name.StartsWith("*") && !IsLayout;
        public bool IsFromExternalReference => !string.IsNullOrEmpty(PathName);
        public override bool IsResolved => !IsFromExternalReference || XrefDatabase != null;

        internal IEnumerable<Entity> Entities() =>
            Db == null ? Enumerable.Empty<Entity>() : EntityHandles.Select(h => Db.Get<Entity>(h)).Where(e => e != null && !e.IsErased);

        public ObjectId AppendEntity(Entity entity)
        {
            if (Db == null) throw new Runtime.Exception("eNoDatabase");
            if (entity.HandleValue != 0) throw new Runtime.Exception("eAlreadyInDb");
            // An entity whose layer was never set goes to the current layer, as in AutoCAD.
            if (!entity._layerSet) { entity._layer = Db.Get<LayerTableRecord>(Db.Store.Clayer)?.Name ?? "0"; entity._layerSet = true; }
            // A table references its own anonymous block, as in AutoCAD.
            if (entity is Table table && table.BlockTableRecord.IsNull)
                table.BlockTableRecord = Db.Get<BlockTable>(Db.Store.BlockTable).Add(new BlockTableRecord { Name = "*T" });
            Db.TransactionManager.TopTransaction?.Remember(this);
            var id = Db.Register(entity, ObjectId);
            EntityHandles.Add(id.HandleValue);
            return id;
        }

        public void AssumeOwnershipOf(ObjectIdCollection entitiesToMove)
        {
            foreach (ObjectId id in entitiesToMove)
            {
                if (!(id.Target is Entity e) || id.Database != Db) throw new Runtime.Exception("eWrongDatabase");
                if (e.Owner is BlockTableRecord old)
                {
                    Db.TransactionManager.TopTransaction?.Remember(old);
                    old.EntityHandles.Remove(e.HandleValue);
                }
                Db.TransactionManager.TopTransaction?.Remember(this);
                Db.TransactionManager.TopTransaction?.Remember(e);
                e.OwnerId = ObjectId;
                EntityHandles.Add(e.HandleValue);
            }
        }

        /// <summary>
        /// The directOnly and forceValidity arguments are ignored, so this stub returns only
        /// references owned directly by a block table record, whereas AutoCAD with directOnly false
        /// also returns the indirect references of blocks that nest this one.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(Db.LiveObjects.OfType<BlockReference>()
                .Where(b => b.BlockTableRecord == ObjectId && b.OwnerId.Target is BlockTableRecord).Select(b => b.ObjectId).ToArray());

        public ObjectId DrawOrderTableId
        {
            get
            {
                if (Db == null) return ObjectId.Null;
                if (DrawOrderHandle == 0 || Db.Get<DrawOrderTable>(DrawOrderHandle) == null)
                {
                    CreateExtensionDictionary();
                    var dict = Db.Get<DBDictionary>(ExtDictHandle);
                    DrawOrderHandle = dict.SetAt("ACAD_SORTENTS", new DrawOrderTable { BlockId = ObjectId }).HandleValue;
                }
                return Db.Id(DrawOrderHandle);
            }
        }

        internal void LoadXref()
        {
            var path = PathName;
            if (!Path.IsPathRooted(path) && Db != null && !string.IsNullOrEmpty(Db.Filename))
                path = Path.Combine(Path.GetDirectoryName(Db.Filename), path);
            XrefDatabase = Database.Load(path);
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities().Select(e => e.ObjectId));
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DrawOrderTable : DBObject
    {
        internal ObjectId BlockId;
        internal List<ObjectId> Bottom = new List<ObjectId>();

        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            Bottom.RemoveAll(objectIds.Contains);
            Bottom.InsertRange(0, objectIds);
        }
    }

    public class AttributeCollection : RXObject, IEnumerable
    {
        private readonly BlockReference _owner;
        internal AttributeCollection(BlockReference owner) { _owner = owner; }

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (_owner.Db == null) throw new Runtime.Exception("eNoDatabase");
            _owner.Db.TransactionManager.TopTransaction?.Remember(_owner);
            var id = _owner.Db.Register(attributeToAdd, _owner.ObjectId);
            _owner.AttributeHandles.Add(id.HandleValue);
            return id;
        }

        public IEnumerator GetEnumerator() => _owner.Live().Select(a => a.ObjectId).ToList().GetEnumerator();
    }

    public class BlockReference : Entity
    {
        internal List<long> AttributeHandles = new List<long>();
        private ObjectId _btr;

        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; _btr = blockTableRecord; }

        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public UnitsValue BlockUnit { get; set; }
        public ObjectId BlockTableRecord { get => _btr; set => _btr = value; }
        internal BlockTableRecord Definition => _btr.Target as BlockTableRecord;
        public string Name => Definition?.Name ?? string.Empty;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        internal IEnumerable<AttributeReference> Live() =>
            Db == null ? Enumerable.Empty<AttributeReference>() : AttributeHandles.Select(h => Db.Get<AttributeReference>(h)).Where(a => a != null && !a.IsErased);

        public Matrix3d BlockTransform
        {
            get
            {
                var origin = Definition?.Origin ?? Point3d.Origin;
                var plane = new Plane(Point3d.Origin, Normal);
                var ecs = Matrix3d.AlignCoordinateSystem(new CoordinateSystem3d(Point3d.Origin, plane.XAxis, plane.YAxis));
                return Matrix3d.Displacement(Position - Point3d.Origin) * ecs * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * Matrix3d.Scaling(ScaleFactors) * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = Vector3d.XAxis.TransformBy(BlockTransform).TransformBy(m);
            var newNormal = Normal.TransformBy(m).GetNormal();
            var scale = m.ScaleFactor;
            Position = Position.TransformBy(m);
            Normal = newNormal;
            Rotation = x.AngleOnPlane(new Plane(Point3d.Origin, newNormal));
            ScaleFactors = new Scale3d(ScaleFactors.X * scale, ScaleFactors.Y * scale, ScaleFactors.Z * scale);
            foreach (var a in Live()) { Db.TransactionManager.TopTransaction?.Remember(a); a.TransformBy(m); }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var def = Definition;
            if (def == null) return null;
            var transform = BlockTransform;
            var points = def.Entities().Where(e => !(e is AttributeDefinition)).Select(e => e.Bounds).Where(b => b != null)
                .SelectMany(b => b.Value.Corners()).Select(p => p.TransformBy(transform))
                .Concat(Live().Select(a => a.Bounds).Where(b => b != null).SelectMany(b => b.Value.Corners())).ToList();
            return points.Count == 0 ? null : points;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var def = Definition ?? throw new Runtime.Exception("eInvalidInput");
            var transform = BlockTransform;
            foreach (var e in def.Entities())
            {
                if (e is AttributeDefinition ad && ad.Constant == false) continue;
                var copy = (Entity)Cloner.Copy(e, new Dictionary<object, object>(ReferenceComparer.Instance), o => o is DBObject && o != e || o is Database || o is RXClass, null);
                copy.Db = null; copy.HandleValue = 0; copy.OwnerId = ObjectId.Null; copy.ExtDictHandle = 0; copy.IsErased = false; copy.WriteEnabled = true;
                if (copy is BlockReference inner) inner.AttributeHandles = new List<long>();
                copy.TransformBy(transform);
                if (copy._layer == "0") copy._layer = _layer;
                entitySet.Add(copy);
            }
        }
    }

    public class DBText : Entity
    {
        private ObjectId _style;
        public string TextString { get; set; } = string.Empty;
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get => _style; set => _style = value; }
        public string TextStyleName => (_style.Target as TextStyleTableRecord)?.Name ?? string.Empty;

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db != null) _style = db.Textstyle;
        }

        /// <summary>
        /// The database argument is ignored, and AlignmentPoint is always copied from Position
        /// whatever the justification, whereas AutoCAD recomputes Position from AlignmentPoint for
        /// text that is not left aligned.
        /// </summary>
        public void AdjustAlignment(Database alternateDatabaseToUse)
        {
            // Left/base aligned text: the alignment point is the position.
            AlignmentPoint = Position;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            // The extents are estimated from the character count, where AutoCAD measures the
            // glyphs: 4 characters at height 2.5 with width factor 1 give a length of 4 × 2.5 × 1
            // × 0.8 = 8.
            var length = TextString.Length * Height * WidthFactor * 0.8;
            var rot = Matrix3d.Rotation(Rotation, Normal, Position);
            return new[] { Position, Position + new Vector3d(length, 0, 0), Position + new Vector3d(length, Height, 0), Position + new Vector3d(0, Height, 0) }
                .Select(p => p.TransformBy(rot));
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Height *= m.ScaleFactor;
            Position = Position.TransformBy(m);
            AlignmentPoint = AlignmentPoint.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
            Rotation = x.AngleOnPlane(new Plane(Point3d.Origin, Normal));
        }
    }


    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = string.Empty;
        public string Prompt { get; set; } = string.Empty;
        public bool Constant { get; set; }
    }

    public class AttributeReference : DBText
    {
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            TextString = attDef.TextString;
            Height = attDef.Height; Rotation = attDef.Rotation; WidthFactor = attDef.WidthFactor;
            Position = attDef.Position; AlignmentPoint = attDef.AlignmentPoint; Normal = attDef.Normal;
            TextStyleId = attDef.TextStyleId;
            Color = attDef.Color; LineWeight = attDef.LineWeight; _layer = attDef._layer; _layerSet = true; _linetype = attDef._linetype;
            TransformBy(blockTransform);
        }
    }

    public class MText : Entity
    {
        private ObjectId _style;
        public string Contents { get; set; } = string.Empty;
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double Width { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public ObjectId TextStyleId { get => _style; set => _style = value; }
        public string TextStyleName => (_style.Target as TextStyleTableRecord)?.Name ?? string.Empty;

        // Contents without format codes: \P is a new line, {\f...;text} keeps the text.
        public string Text
        {
            get
            {
                var s = System.Text.RegularExpressions.Regex.Replace(Contents ?? string.Empty, @"\\[Pp]", "\r\n");
                s = System.Text.RegularExpressions.Regex.Replace(s, @"\\[A-OQ-Za-oq-z][^;\\{}]*;", "");
                return s.Replace("{", "").Replace("}", "");
            }
        }

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db != null) _style = db.Textstyle;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var lines = Text.Split('\n');
            var width = Width > 0 ? Width : lines.Max(l => l.TrimEnd('\r').Length) * TextHeight * 0.8;
            var height = lines.Length * TextHeight * 1.667;
            int a = (int)Attachment - 1;
            double dx = -(a % 3) * width / 2, dy = -(2 - a / 3) * height / 2;
            var rot = Matrix3d.Rotation(Rotation, Normal, Location);
            var o = Location + new Vector3d(dx, dy, 0);
            return new[] { o, o + new Vector3d(width, 0, 0), o + new Vector3d(width, height, 0), o + new Vector3d(0, height, 0) }.Select(p => p.TransformBy(rot));
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            TextHeight *= m.ScaleFactor; Width *= m.ScaleFactor;
            Location = Location.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
            Rotation = x.AngleOnPlane(new Plane(Point3d.Origin, Normal));
        }
    }

    // ---- tables ----
    public enum CellAlignment
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9
    }

    public class CellBorder : RXObject
    {
        public double? Margin { get; set; }
    }

    public class CellBorders : RXObject
    {
        public CellBorder Left { get; } = new CellBorder();
        public CellBorder Right { get; } = new CellBorder();
        public CellBorder Top { get; } = new CellBorder();
        public CellBorder Bottom { get; } = new CellBorder();
    }

    public class CellContent : RXObject
    {
        public bool? IsAutoScale { get; set; } = true;
    }

    public class CellContentsCollection : RXObject, IEnumerable
    {
        internal List<CellContent> Items = new List<CellContent> { new CellContent() };
        public CellContent this[int index] => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class CellRange : RXObject
    {
        internal CellRange() { }
        public virtual Cell this[int row, int column] => throw new Runtime.Exception("eNotApplicable");
        public virtual CellAlignment? Alignment { get; set; }
        public virtual Color ContentColor { get; set; }
        public CellBorders Borders { get; } = new CellBorders();
    }

    public class Cell : CellRange
    {
        public object Value { get; set; }
        public string Style { get; set; } = string.Empty;
        public ObjectId BlockTableRecordId { get; set; }
        public CellContentsCollection Contents { get; } = new CellContentsCollection();
    }

    public class Column : CellRange
    {
        public double Width { get; set; } = 60;
    }

    public class ColumnsCollection : RXObject, IEnumerable
    {
        internal List<Column> Items = new List<Column>();
        public Column this[int index] => Items[index];
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    // The 2-D cell indexer of Table.Cells.
    internal sealed class TableCells : CellRange
    {
        private readonly Table _table;
        internal TableCells(Table table) { _table = table; }
        public override Cell this[int row, int column] =>
            row >= 0 && row < _table.CellGrid.Count && column >= 0 && column < _table.ColumnList.Items.Count
                ? _table.CellGrid[row][column] : throw new Runtime.Exception("eInvalidIndex");
    }

    public class Table : BlockReference
    {
        internal List<List<Cell>> CellGrid = new List<List<Cell>> { new List<Cell> { new Cell() } };
        internal ColumnsCollection ColumnList = new ColumnsCollection { Items = { new Column() } };
        internal List<double> RowHeights = new List<double> { 9 };

        public Table() : base(Point3d.Origin, ObjectId.Null) { }

        public ObjectId TableStyle { get; set; }
        public CellRange Cells => new TableCells(this);
        public ColumnsCollection Columns => ColumnList;
        public int NumRows => RowHeights.Count;
        public int NumColumns => ColumnList.Items.Count;
        public double Width => ColumnList.Items.Sum(c => c.Width);
        public double Height => RowHeights.Sum();

        public void InsertRows(int row, double height, int rows)
        {
            if (row < 0 || row > NumRows) throw new Runtime.Exception("eInvalidIndex");
            for (int i = 0; i < rows; i++)
            {
                RowHeights.Insert(row, height);
                CellGrid.Insert(row, Enumerable.Range(0, NumColumns).Select(_ => new Cell()).ToList());
            }
        }

        public void InsertColumns(int col, double width, int columns)
        {
            if (col < 0 || col > NumColumns) throw new Runtime.Exception("eInvalidIndex");
            for (int i = 0; i < columns; i++)
            {
                ColumnList.Items.Insert(col, new Column { Width = width });
                foreach (var r in CellGrid) r.Insert(col, new Cell());
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            return new[] { Point3d.Origin, new Point3d(Width, 0, 0), new Point3d(Width, -Height, 0), new Point3d(0, -Height, 0) }.Select(p => p.TransformBy(m));
        }
    }
}
