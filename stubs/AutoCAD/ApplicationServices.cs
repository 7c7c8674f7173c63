// Stand-in for AutoCAD (Autodesk.AutoCAD.ApplicationServices and .Core): the application, its documents and system variables.
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class SystemVariableChangedEventArgs : EventArgs
    {
        internal SystemVariableChangedEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public sealed class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class DocumentBeginCloseEventArgs : EventArgs
    {
    }

    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);

    public sealed class DocumentLock : DisposableWrapper
    {
        private readonly Document _document;
        internal DocumentLock(Document document) { _document = document; document.LockCount++; }
        protected override void OnDispose() => _document.LockCount--;
    }

    public sealed class Document : DisposableWrapper
    {
        internal int LockCount;
        internal bool Titled;
        internal bool Closed;
        internal override bool AutoDelete => Closed;

        internal Document(Database database, string name, bool titled)
        {
            Database = database;
            database.OwnedByDocument = true;
            Name = name;
            Titled = titled;
            Editor = new EditorInput.Editor(this);
        }

        public Database Database { get; private set; }
        public EditorInput.Editor Editor { get; }
        public string Name { get; internal set; }
        public Windows.Window Window { get; } = new Windows.Window { Size = new System.Drawing.Size(1600, 900) };

        // Strings sent to the command line, waiting for the current command to end (the host runs them).
        public Queue<string> PendingCommands { get; } = new Queue<string>();

        public event DocumentBeginCloseEventHandler BeginDocumentClose;
        public event EventHandler ImpliedSelectionChanged;

        public DocumentLock LockDocument() => new DocumentLock(this);

        /// <summary>
        /// The activate and wrapUpInactiveDoc arguments are ignored and nothing runs until the host
        /// drains the queue, unlike AutoCAD, which runs the string in the document's command line.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Editor.WriteMessage(command);
            PendingCommands.Enqueue(command);
        }

        internal void RaiseImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);

        internal void RaiseBeginClose() => BeginDocumentClose?.Invoke(this, new DocumentBeginCloseEventArgs());

        protected override void OnDispose()
        {
            Database.OwnedByDocument = false;
            Database.Dispose();
        }
    }

    public sealed class DocumentCollection : DisposableWrapper, IEnumerable
    {
        internal readonly List<Document> Documents = new List<Document>();
        private Document _active;
        private int _untitled;

        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentCreated;

        public bool IsApplicationContext { get; internal set; } = true;

        public Document MdiActiveDocument
        {
            get => _active;
            set
            {
                if (value != null && !Documents.Contains(value)) throw new Runtime.Exception("eInvalidInput");
                if (_active == value) return;
                _active = value;
                if (value != null) DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        internal Document AddDocument(Database db, string name, bool titled)
        {
            var doc = new Document(db, name ?? $"Drawing{++_untitled}.dwg", titled);
            Documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            return doc;
        }

        internal void Close(Document doc)
        {
            doc.RaiseBeginClose();
            Documents.Remove(doc);
            if (_active == doc) { _active = null; MdiActiveDocument = Documents.LastOrDefault(); }
            doc.Closed = true;
            doc.Dispose();
        }

        public IEnumerator GetEnumerator() => Documents.ToList().GetEnumerator();
    }

    public static class DocumentCollectionExtension
    {
        public static Document Add(this DocumentCollection docCol, string templateFileName)
        {
            var db = new Database(true, false);
            if (!string.IsNullOrEmpty(templateFileName) && File.Exists(templateFileName))
            {
                try { db.ReadDwgFile(templateFileName, FileOpenMode.OpenForReadAndAllShare, true, ""); }
                catch (Runtime.Exception) { }
                db.Filename = string.Empty;
            }
            return docCol.AddDocument(db, null, false);
        }

        /// <summary>
        /// forReadOnly is ignored, so the document opens the same either way, while AutoCAD opens
        /// it read-only when it is true.
        /// </summary>
        public static Document Open(this DocumentCollection docCol, string fileName, bool forReadOnly)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, "");
            db.ResolveXrefs(false, false);
            var doc = docCol.AddDocument(db, Path.GetFullPath(fileName), true);
            return doc;
        }
    }

    public static class DocumentExtension
    {
        public static void CloseAndSave(this Document doc, string fileName)
        {
            doc.Database.SaveAs(fileName, DwgVersion.Current);
            Core.Application.DocumentManager.Close(doc);
        }

        // Nothing is drawn: the preview is a blank image of the asked size.
        public static System.Drawing.Bitmap CapturePreviewImage(this Document doc, uint width, uint height) =>
            new System.Drawing.Bitmap((int)Math.Max(1, width), (int)Math.Max(1, height));
    }

    public sealed class TrayItemCollection : IEnumerable
    {
        internal readonly List<Windows.TrayItem> Items = new List<Windows.TrayItem>();
        public int Add(Windows.TrayItem value) { Items.Add(value); return Items.Count - 1; }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public sealed class StatusBar
    {
        public TrayItemCollection TrayItems { get; } = new TrayItemCollection();
        /// <summary>
        /// Empty in this stub; AutoCAD redraws the status bar with its current tray items.
        /// </summary>
        public void Update() { }
    }

    public sealed class Application
    {
        private Application() { }

        public static StatusBar StatusBar { get; } = new StatusBar();
        public static object AcadApplication { get; } = new Interop.AcadApplicationObject();


        // Loads the partial menu file: its menu group (named after the file) joins the application's menu groups.
        public static string LoadPartialMenu(string fileName)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception("eFileNotFound");
            if (Core.Application.DocumentManager.IsApplicationContext == false) throw new Runtime.Exception("eNotApplicable");
            var name = Path.GetFileNameWithoutExtension(fileName);
            ((Interop.AcadApplicationObject)AcadApplication).Groups.Add(name);
            return name;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public sealed class Application
    {
        private Application() { }

        /// <summary>
        /// Only these names, plus DWGTITLED and TEXTSTYLE, are known here; any other name throws
        /// eInvalidInput, whereas AutoCAD exposes its full set of system variables.
        /// </summary>
        private static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["COLORTHEME"] = (short)0,
            ["ROLLOVERTIPS"] = (short)1,
            ["HPSCALE"] = 1.0,
            ["HPNAME"] = "ANSI31",
            ["CMDNAMES"] = "",
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        /// <summary>
        /// A fixed version, whatever the host, unlike AutoCAD, which reports the running release.
        /// </summary>
        public static Version Version { get; } = new Version(24, 3, 0, 0);

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event EventHandler Idle;

        private static Document Active => DocumentManager.MdiActiveDocument;

        public static object GetSystemVariable(string name)
        {
            var db = Active?.Database;
            switch (name.ToUpperInvariant())
            {
                case "DWGTITLED": return (short)(Active?.Titled == true ? 1 : 0);
                case "TEXTSTYLE": return db?.Get<TextStyleTableRecord>(db.Textstyle)?.Name ?? "Standard";
            }
            lock (Variables)
                return Variables.TryGetValue(name, out var value) ? value : throw new Runtime.Exception("eInvalidInput");
        }

        public static void SetSystemVariable(string name, object value)
        {
            var db = Active?.Database;
            switch (name.ToUpperInvariant())
            {
                case "TEXTSTYLE":
                    var styles = db.Get<TextStyleTable>(db.TextStyleTableId);
                    db.Textstyle = styles.Has((string)value) ? styles[(string)value] : throw new Runtime.Exception("eInvalidInput");
                    break;
                case "DIMBLK":
                    db.SetDimensionArrow((string)value);
                    break;
                default:
                    lock (Variables)
                    {
                        if (!Variables.TryGetValue(name, out var current)) throw new Runtime.Exception("eInvalidInput");
                        try { Variables[name] = Convert.ChangeType(value, current.GetType()); }
                        catch (System.Exception) { throw new Runtime.Exception("eInvalidInput"); }
                    }
                    break;
            }
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
        }

        // Kept by the host: the running command's name.
        internal static void SetCommandName(string name) { lock (Variables) Variables["CMDNAMES"] = name ?? ""; }

        internal static void RaiseIdle()
        {
            DocumentManager.IsApplicationContext = true;
            Idle?.Invoke(null, EventArgs.Empty);
        }

        internal static bool HasSystemVariableListeners => SystemVariableChanged != null;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        // Setting DIMBLK to an arrowhead name makes sure its block exists, as AutoCAD does.
        internal void SetDimensionArrow(string name)
        {
            if (string.IsNullOrEmpty(name) || name == ".") return;
            var blocks = Get<BlockTable>(Store.BlockTable);
            if (blocks.Has(name)) return;
            var btr = new BlockTableRecord { Name = name };
            blocks.Add(btr);
            Entity shape = name.IndexOf("Dot", StringComparison.OrdinalIgnoreCase) >= 0
                ? new Circle(Point3d.Origin, Vector3d.ZAxis, 0.25)
                : new Line(new Point3d(-0.5, -0.5, 0), new Point3d(0.5, 0.5, 0));
            shape.SetDatabaseDefaults(this);
            btr.AppendEntity(shape);
        }
    }
}
