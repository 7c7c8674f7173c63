// Stand-in for AutoCAD (Autodesk.AutoCAD.EditorInput): the editor answers prompts from a queue the caller fills; an empty queue answers Cancel, as Esc would.
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { Cancel = -5002, None = 5000, Error = -5001, Keyword = -5005, OK = 5100, Modeless = 5027, Other = 5028 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    public enum CursorType { RubberBand = 3 }

    [Flags]
    public enum UserInputControls
    {
        NullResponseAccepted = 0x20, NoZeroResponseAccepted = 0x80
    }

    public class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        protected PromptEditorOptions(string message) : base(message) { }
    }

    public class PromptCornerOptions : PromptEditorOptions
    {
        protected PromptCornerOptions(string message) : base(message) { }
    }

    public class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
    }

    public class PromptNestedEntityOptions : PromptEditorOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public Point3d NonInteractivePickPoint { get; set; }
        public bool UseNonInteractivePickPoint { get; set; }
    }

    public sealed class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }
        public PromptStatus Status { get; }
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }
        public Point3d Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status) { Value = value; }
        public double Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public sealed class PromptNestedEntityResult : PromptResult
    {
        private readonly ObjectId[] _containers;
        internal PromptNestedEntityResult(PromptStatus status, ObjectId id, ObjectId[] containers) : base(status) { ObjectId = id; _containers = containers; }
        public ObjectId ObjectId { get; }
        public ObjectId[] GetContainers() => (ObjectId[])_containers.Clone();
    }

    public sealed class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status) { Value = value; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public abstract class SelectionSet : ICollection
    {
        public abstract ObjectId[] GetObjectIds();
        public int Count => GetObjectIds().Length;
        public IEnumerator GetEnumerator() => GetObjectIds().Select(id => new SelectedObject(id)).GetEnumerator();
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public void CopyTo(Array array, int index) => GetObjectIds().Select(id => new SelectedObject(id)).ToArray().CopyTo(array, index);
    }

    internal sealed class IdSelectionSet : SelectionSet
    {
        private readonly ObjectId[] _ids;
        internal IdSelectionSet(IEnumerable<ObjectId> ids) { _ids = ids.ToArray(); }
        public override ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
    }

    public sealed class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value) { Value = value; }
        internal TypedValue[] Value { get; }

        // Evaluates the DXF filter list: -4 operators "<and", "<or" ... ">", 0 object type (wildcards, comma lists), 1001 application data.
        internal bool Matches(Entity e)
        {
            int i = 0;
            var all = new List<bool>();
            while (i < Value.Length) all.Add(Eval(e, ref i));
            return all.All(b => b);
        }

        private bool Eval(Entity e, ref int i)
        {
            var tv = Value[i++];
            if (tv.TypeCode == (short)DxfCode.Operator)
            {
                var op = ((string)tv.Value).Trim().ToLowerInvariant();
                var parts = new List<bool>();
                while (i < Value.Length && !(Value[i].TypeCode == (short)DxfCode.Operator && ((string)Value[i].Value).Trim().EndsWith(">")))
                    parts.Add(Eval(e, ref i));
                i++;
                switch (op)
                {
                    case "<and": return parts.All(b => b);
                    case "<or": return parts.Any(b => b);
                    // Any operator other than "<and" and "<or" (such as "<not" or "<xor") throws
                    // eInvalidInput in this stub, whereas AutoCAD's selection filters accept those
                    // operators.
                    default: throw new Runtime.Exception("eInvalidInput");
                }
            }
            switch (tv.TypeCode)
            {
                // Wildcards here cover only * and ? and comma lists; other characters of AutoCAD's
                // pattern syntax, such as #, @, ~ and brackets, are matched literally by this
                // stub.
                case (short)DxfCode.Start: return Wild((string)tv.Value, e.ObjectId.ObjectClass?.DxfName ?? "");
                case (short)DxfCode.ExtendedDataRegAppName: return e.GetXDataForApplication((string)tv.Value) != null;
                // Every other DXF code, such as layer or color, counts as a match in this stub,
                // whereas AutoCAD filters on those codes too.
                default: return true;
            }
        }

        private static bool Wild(string pattern, string value) =>
            pattern.Split(',').Any(p => System.Text.RegularExpressions.Regex.IsMatch(value,
                "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    }

    // ---- jigs ----
    public abstract class JigPromptOptions
    {
        protected JigPromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public CursorType Cursor { get; set; }
        public UserInputControls UserInputControls { get; set; }
    }

    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public sealed class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions(string message) : base(message) { }
    }

    public sealed class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public abstract class JigPrompts
    {
        public abstract PromptPointResult AcquirePoint(JigPromptPointOptions options);
        public abstract PromptDoubleResult AcquireAngle(JigPromptAngleOptions options);
    }

    public abstract class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected internal abstract bool Update();
    }

    // ---- point monitor ----
    public sealed class FullSubentityPath
    {
        private readonly ObjectId[] _ids;
        internal FullSubentityPath(ObjectId[] ids) { _ids = ids; }
        public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
    }

    public sealed class InputPointContext : DisposableWrapper
    {
        private readonly FullSubentityPath[] _picked;
        internal InputPointContext(Point3d point, FullSubentityPath[] picked) { ComputedPoint = point; _picked = picked; }
        public Point3d ComputedPoint { get; }
        public FullSubentityPath[] GetPickedEntities() => (FullSubentityPath[])_picked.Clone();
    }

    public sealed class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public sealed class Editor : DisposableWrapper
    {
        private readonly ApplicationServices.Document _document;
        private ObjectId[] _implied = new ObjectId[0];
        private ViewTableRecord _view = new ViewTableRecord { CenterPoint = new Point2d(210, 148.5), Width = 420, Height = 297 };

        internal Editor(ApplicationServices.Document document) { _document = document; }

        // Answers to the coming prompts, in order: Point3d (points, picks), ObjectId (GetEntity), ObjectId[] (GetSelection),
        // double (angles), a string (keyword) or a PromptStatus (e.g. None for Enter). An empty queue answers Cancel.
        public Queue<object> Answers { get; } = new Queue<object>();

        // What the prompts and WriteMessage put on the command line.
        public event Action<string> CommandLine;

        public event PointMonitorEventHandler PointMonitor;

        public ApplicationServices.Document Document => _document;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public void WriteMessage(string message) => CommandLine?.Invoke(message);

        private object Next(string prompt)
        {
            if (!string.IsNullOrEmpty(prompt)) WriteMessage(prompt);
            return Answers.Count == 0 ? PromptStatus.Cancel : Answers.Dequeue();
        }

        private static PromptStatus StatusOf(object answer) =>
            answer is PromptStatus s ? s : answer is string ? PromptStatus.Keyword : PromptStatus.Error;

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            var a = Next(options.Message);
            return a is Point3d p ? new PromptPointResult(PromptStatus.OK, p) : new PromptPointResult(StatusOf(a), default);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            var a = Next(options.Message);
            if (a is ObjectId id) return Picked(id);
            // A picked point selects by bounding box here: the topmost entity whose extents hold
            // the point wins. AutoCAD picks by the entity's own geometry within the pick box, so a
            // point inside an arc's or a diagonal line's extents but off the curve selects it here
            // and not in AutoCAD.
            if (a is Point3d p) return HitTest(p) is Entity e ? Picked(e.ObjectId) : new PromptEntityResult(PromptStatus.Error, ObjectId.Null);
            return new PromptEntityResult(StatusOf(a), ObjectId.Null);
        }

        private static PromptEntityResult Picked(ObjectId id) =>
            id.Target is Entity e && !e.IsErased && e.OwnerId.Target is BlockTableRecord
                ? new PromptEntityResult(PromptStatus.OK, id) : new PromptEntityResult(PromptStatus.Error, ObjectId.Null);

        // Entities of the current space whose extents hold the point, topmost (last drawn) first.
        private IEnumerable<Entity> HitsAt(Point3d p, IEnumerable<Entity> entities) =>
            entities.Reverse().Where(e => e.Bounds is Extents3d b && p.X >= b.MinPoint.X - 1e-9 && p.X <= b.MaxPoint.X + 1e-9
                && p.Y >= b.MinPoint.Y - 1e-9 && p.Y <= b.MaxPoint.Y + 1e-9);

        private Entity HitTest(Point3d p)
        {
            var db = _document.Database;
            return HitsAt(p, db.Get<BlockTableRecord>(db.CurrentSpaceId).Entities()).FirstOrDefault();
        }

        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            object a = options.UseNonInteractivePickPoint ? options.NonInteractivePickPoint : Next(options.Message);
            if (!(a is Point3d point)) return new PromptNestedEntityResult(StatusOf(a), ObjectId.Null, new ObjectId[0]);
            var top = HitTest(point);
            if (top == null) return new PromptNestedEntityResult(PromptStatus.Error, ObjectId.Null, new ObjectId[0]);
            // Descend through block references to the innermost entity under the point; containers innermost first.
            var containers = new List<ObjectId>();
            var current = top;
            var transform = Matrix3d.Identity;
            while (current is BlockReference br && !(br is Table) && br.Definition != null)
            {
                transform = transform * br.BlockTransform;
                var local = point.TransformBy(transform.Inverse());
                var inner = HitsAt(local, br.Definition.Entities()).FirstOrDefault();
                if (inner == null) break;
                containers.Insert(0, br.ObjectId);
                current = inner;
            }
            return new PromptNestedEntityResult(PromptStatus.OK, current.ObjectId, containers.ToArray());
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var a = Next(options.MessageForAdding);
            if (a is ObjectId one) a = new[] { one };
            if (a is ObjectId[] ids)
            {
                var valid = ids.Where(id => id.Target is Entity e && !e.IsErased).ToArray();
                return valid.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new IdSelectionSet(valid));
            }
            return new PromptSelectionResult(StatusOf(a), null);
        }

        // All entities in model and paper space that pass the filter; Error when none do.
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var db = _document.Database;
            var ids = db.Get<BlockTable>(db.Store.BlockTable).Records().OfType<BlockTableRecord>().Where(b => b.IsLayout)
                .SelectMany(b => b.Entities()).Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new IdSelectionSet(ids));
        }

        public PromptSelectionResult SelectImplied()
        {
            var live = _implied.Where(id => id.Target is Entity e && !e.IsErased).ToArray();
            return live.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new IdSelectionSet(live));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            _implied = selectedObjects?.ToArray() ?? new ObjectId[0];
            _document.RaiseImpliedSelectionChanged();
        }

        public ViewTableRecord GetCurrentView() => new ViewTableRecord
        {
            CenterPoint = _view.CenterPoint, Width = _view.Width, Height = _view.Height, Ucs = CurrentUserCoordinateSystem.CoordinateSystem3d
        };

        public void SetCurrentView(ViewTableRecord value)
        {
            if (value.Width <= 0 || value.Height <= 0) throw new Runtime.Exception("eInvalidInput");
            // Only the center, width and height are kept by this stub; any other view settings on
            // the record passed in, such as view direction or twist, are dropped, while AutoCAD
            // applies them to the view.
            _view = new ViewTableRecord { CenterPoint = value.CenterPoint, Width = value.Width, Height = value.Height };
        }

        // One answer from the queue ends the drag: the sampler takes it, the jig updates, the drag returns its status.
        public PromptResult Drag(Jig jig)
        {
            var prompts = new QueuePrompts(this);
            // AutoCAD calls Sampler and Update over and over as the cursor moves until the user
            // ends the drag; this stub samples once and updates at most once.
            var sampled = jig.Sampler(prompts);
            if (sampled == SamplerStatus.Cancel || prompts.Status == PromptStatus.Cancel) return new PromptResult(PromptStatus.Cancel);
            if (sampled == SamplerStatus.OK && jig is EntityJig entityJig) entityJig.Update();
            return new PromptResult(prompts.Status);
        }

        private sealed class QueuePrompts : JigPrompts
        {
            private readonly Editor _editor;
            internal PromptStatus Status = PromptStatus.OK;
            internal QueuePrompts(Editor editor) { _editor = editor; }

            public override PromptPointResult AcquirePoint(JigPromptPointOptions options)
            {
                var a = _editor.Next(options.Message);
                Status = a is Point3d ? PromptStatus.OK : StatusOf(a);
                return new PromptPointResult(Status, a is Point3d p ? p : default);
            }

            public override PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
            {
                var a = _editor.Next(options.Message);
                if (a is Point3d p && options.UseBasePoint) a = (p - options.BasePoint).AngleOnPlane(new Plane());
                if (a is int i) a = (double)i;
                Status = a is double ? PromptStatus.OK : StatusOf(a);
                return new PromptDoubleResult(Status, a is double d ? d : options.DefaultValue);
            }
        }
    }
}
