// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): database objects, symbol tables, dictionaries, XData.
using System.Collections;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public struct FontDescriptor
    {
        /// <summary>
        /// Only the typeface is kept here; bold, italic, character set and pitch-and-family are
        /// dropped, whereas AutoCAD's FontDescriptor keeps them and exposes them as properties.
        /// </summary>
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeFace;
        }
        public string TypeFace { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AnnotativeStates { True = 1, False = 2 }

    public enum DxfCode
    {
        Operator = -4, Start = 0,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001
    }

    public class DBObject : RXObject
    {
        internal Database Db;
        internal long HandleValue;
        internal ObjectId OwnerId;
        internal long ExtDictHandle;
        internal bool WriteEnabled = true;
        private List<TypedValue> _xdata;
        internal override bool AutoDelete => Db == null;

        public Database Database => Db ?? HostApplicationServices.WorkingDatabase;
        public ObjectId ObjectId => Db == null ? ObjectId.Null : new ObjectId(Db, HandleValue);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(HandleValue);
        internal DBObject Owner => OwnerId.Target;
        public bool IsErased { get; internal set; }
        public bool IsWriteEnabled => WriteEnabled || Db == null;
        /// <summary>
        /// Always false in this stub, so no object is ever reported as a proxy; in AutoCAD this is
        /// true for objects whose defining application is not loaded.
        /// </summary>
        public bool IsAProxy => false;
        public virtual AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public ObjectId ExtensionDictionary => Db == null || ExtDictHandle == 0 ? ObjectId.Null : new ObjectId(Db, ExtDictHandle);

        private static readonly Dictionary<Type, RXClass> Classes = new Dictionary<Type, RXClass>();
        internal static RXClass ClassOf(Type t)
        {
            lock (Classes)
            {
                if (!Classes.TryGetValue(t, out var c))
                {
                    var dxf = t.Name switch
                    {
                        "Polyline" => "LWPOLYLINE", "Polyline3d" => "POLYLINE", "PolylineVertex3d" => "VERTEX",
                        "DBText" => "TEXT", "AttributeReference" => "ATTRIB", "AttributeDefinition" => "ATTDEF",
                        "BlockReference" => "INSERT", "Table" => "ACAD_TABLE", "MLeader" => "MULTILEADER",
                        "RasterImage" => "IMAGE", "SubDMesh" => "MESH", "Surface" => "PLANESURFACE",
                        _ => t.Name.ToUpperInvariant()
                    };
                    Classes[t] = c = new RXClass(dxf);
                }
                return c;
            }
        }

        public void UpgradeOpen()
        {
            if (Db != null) Db.TransactionManager.TopTransaction?.Remember(this);
            WriteEnabled = true;
        }

        public void Erase() => Erase(true);

        public virtual void Erase(bool erasing)
        {
            if (Db == null) throw new Runtime.Exception("eNotInDatabase");
            Db.TransactionManager.TopTransaction?.Remember(this);
            IsErased = erasing;
        }

        public void CreateExtensionDictionary()
        {
            if (ExtDictHandle != 0) return;
            if (Db == null) throw new Runtime.Exception("eNotInDatabase");
            ExtDictHandle = Db.Register(new DBDictionary(), ObjectId).HandleValue;
        }

        public ResultBuffer XData
        {
            get => _xdata == null || _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            set
            {
                if (value == null) return;
                var groups = Groups(value.AsArray());
                var current = Groups(_xdata?.ToArray() ?? new TypedValue[0]);
                foreach (var g in groups)
                {
                    var app = (string)g[0].Value;
                    var db = Database;
                    if (db != null && !db.Get<RegAppTable>(db.Store.RegAppTable).Has(app)) throw new Runtime.Exception("eRegappIdNotFound");
                    current.RemoveAll(c => string.Equals((string)c[0].Value, app, StringComparison.OrdinalIgnoreCase));
                    if (g.Count > 1) current.Add(g);
                }
                _xdata = current.SelectMany(g => g).ToList();
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var group = Groups(_xdata?.ToArray() ?? new TypedValue[0])
                .FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group.ToArray());
        }

        private static List<List<TypedValue>> Groups(TypedValue[] values)
        {
            var groups = new List<List<TypedValue>>();
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName) groups.Add(new List<TypedValue> { v });
                else if (groups.Count == 0) throw new Runtime.Exception("eBadDxfSequence");
                else groups[groups.Count - 1].Add(v);
            }
            return groups;
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => $"({TypeCode},{Value})";
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) => _values.Add(value);
        public TypedValue[] AsArray() => _values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> _values;
        private int _index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { _values = values; }
        public TypedValue Current => _values[_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_index < _values.Count;
        public void Reset() => _index = -1;
    }

    // Enumerates object ids, skipping erased objects.
    public sealed class SymbolTableEnumerator : IEnumerator, IDisposable
    {
        private readonly List<ObjectId> _ids;
        private int _index = -1;
        internal SymbolTableEnumerator(IEnumerable<ObjectId> ids) { _ids = ids.ToList(); }
        public ObjectId Current => _ids[_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_index < _ids.Count;
        public void Reset() => _index = -1;
        public void Dispose() { }
    }

    public class SymbolTable : DBObject, IEnumerable
    {
        internal List<long> RecordHandles = new List<long>();

        internal IEnumerable<SymbolTableRecord> Records() =>
            RecordHandles.Select(h => Db.Get<SymbolTableRecord>(h)).Where(r => r != null && !r.IsErased);

        private SymbolTableRecord Find(string name) =>
            Db == null ? null : Records().FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new Runtime.Exception("eKeyNotFound");

        public bool Has(string name) => Find(name) != null;

        public ObjectId Add(SymbolTableRecord value)
        {
            if (Db == null) throw new Runtime.Exception("eNotInDatabase");
            if (string.IsNullOrEmpty(value.Name)) throw new Runtime.Exception("eInvalidInput");
            if (value.Name.StartsWith("*") && value is BlockTableRecord && value.Name.Length <= 2)
                value.Name += Db.Store.NextHandle.ToString();
            if (Has(value.Name)) throw new Runtime.Exception("eDuplicateRecordName");
            Db.TransactionManager.TopTransaction?.Remember(this);
            var id = Db.Register(value, ObjectId);
            RecordHandles.Add(id.HandleValue);
            return id;
        }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Records().Select(r => r.ObjectId));
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class DimStyleTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class ViewTable : SymbolTable { }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
        public bool IsDependent => Name?.Contains("|") == true;
        /// <summary>
        /// Always true in this stub, even for a dependent name containing "|"; in AutoCAD an
        /// xref-dependent record whose xref is not resolved reports false.
        /// </summary>
        public virtual bool IsResolved => true;
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
    }

    public class RegAppTableRecord : SymbolTableRecord { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public Colors.EntityColor EntityColor => new Colors.EntityColor(Color.ColorIndex);
        public bool IsLocked { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public ObjectId LinetypeObjectId { get; set; }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = string.Empty;
        public string BigFontFileName { get; set; } = string.Empty;
        public double TextSize { get; set; }
        public double PriorSize { get; set; } = 2.5;
        public double XScale { get; set; } = 1;
        public double ObliquingAngle { get; set; }
        public GraphicsInterface.FontDescriptor Font { get; set; }
    }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public CoordinateSystem3d Ucs { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    }

    public class ViewTableRecord : AbstractViewTableRecord { }

    public struct DBDictionaryEntry
    {
        internal DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public sealed class DbDictionaryEnumerator : IDictionaryEnumerator, IDisposable
    {
        private readonly List<DBDictionaryEntry> _entries;
        private int _index = -1;
        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries) { _entries = entries; }
        public DBDictionaryEntry Current => _entries[_index];
        object IEnumerator.Current => Current;
        public DictionaryEntry Entry => new DictionaryEntry(Current.Key, Current.Value);
        public object Key => Current.Key;
        public object Value => Current.Value;
        public bool MoveNext() => ++_index < _entries.Count;
        public void Reset() => _index = -1;
        public void Dispose() { }
    }

    public class DBDictionary : DBObject, IEnumerable
    {
        // Sorted by key, compared without case, as AutoCAD keeps dictionary keys.
        internal List<string> Keys = new List<string>();
        internal List<long> Values = new List<long>();

        private int IndexOf(string key) => Keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));

        private IEnumerable<int> Live() => Enumerable.Range(0, Keys.Count).Where(i => Db.Get<DBObject>(Values[i]) is DBObject o && !o.IsErased);


        public bool Contains(string key)
        {
            var i = IndexOf(key);
            return i >= 0 && Db.Get<DBObject>(Values[i]) is DBObject o && !o.IsErased;
        }

        public ObjectId GetAt(string key) => Contains(key) ? Db.Id(Values[IndexOf(key)]) : throw new Runtime.Exception("eKeyNotFound");

        internal string KeyOf(ObjectId id) => id.Database == Db && Values.IndexOf(id.HandleValue) is var i && i >= 0 ? Keys[i] : null;

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (Db == null) throw new Runtime.Exception("eNotInDatabase");
            if (string.IsNullOrEmpty(searchKey)) throw new Runtime.Exception("eInvalidKey");
            Db.TransactionManager.TopTransaction?.Remember(this);
            var id = newValue.Db == null ? Db.Register(newValue, ObjectId) : newValue.ObjectId;
            newValue.OwnerId = ObjectId;
            var i = IndexOf(searchKey);
            if (i >= 0)
            {
                if (Values[i] != id.HandleValue && Db.Get<DBObject>(Values[i]) is DBObject old) old.IsErased = true;
                Values[i] = id.HandleValue;
            }
            else
            {
                var at = Keys.FindIndex(k => string.Compare(k, searchKey, StringComparison.OrdinalIgnoreCase) > 0);
                if (at < 0) at = Keys.Count;
                Keys.Insert(at, searchKey);
                Values.Insert(at, id.HandleValue);
            }
            return id;
        }

        public ObjectId Remove(string key)
        {
            var i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception("eKeyNotFound");
            Db.TransactionManager.TopTransaction?.Remember(this);
            var id = Db.Id(Values[i]);
            Keys.RemoveAt(i);
            Values.RemoveAt(i);
            return id;
        }

        public DbDictionaryEnumerator GetEnumerator() =>
            new DbDictionaryEnumerator(Db == null ? new List<DBDictionaryEntry>() : Live().Select(i => new DBDictionaryEntry(Keys[i], Db.Id(Values[i]))).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AnnotationScale : RXObject
    {
        internal AnnotationScale(string name, double drawingUnits) { Name = name; DrawingUnits = drawingUnits; }
        public string Name { get; }
        public double DrawingUnits { get; }
    }

    public partial class Database
    {
        internal ObjectId TableFor(SymbolTableRecord record) => Id(record switch
        {
            BlockTableRecord => Store.BlockTable,
            LayerTableRecord => Store.LayerTable,
            TextStyleTableRecord => Store.TextStyleTable,
            LinetypeTableRecord => Store.LinetypeTable,
            DimStyleTableRecord => Store.DimStyleTable,
            RegAppTableRecord => Store.RegAppTable,
            _ => Store.ViewTable
        });

        // The dictionary in this drawing that plays the part of another drawing's dictionary (same key in the named objects).
        internal DBDictionary DictionaryLike(DBDictionary other)
        {
            var otherNod = other.Db?.Get<DBDictionary>(other.Db.Store.NamedObjects);
            var key = otherNod?.KeyOf(other.ObjectId);
            var nod = Get<DBDictionary>(Store.NamedObjects);
            if (key == null) return null;
            if (!nod.Contains(key)) nod.SetAt(key, new DBDictionary());
            return Get<DBDictionary>(nod.GetAt(key));
        }
    }
}
