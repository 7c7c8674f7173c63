// Stand-in for AutoCAD (Autodesk.AutoCAD.Runtime): base classes, the command attribute and the extension-application contract.
namespace Autodesk.AutoCAD.Runtime
{
    public class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }

        // False where the object lives on in AutoCAD after its managed wrapper is disposed
        // (open documents and their databases, objects in a database).
        internal virtual bool AutoDelete => true;

        public void Dispose()
        {
            if (IsDisposed || !AutoDelete) return;
            IsDisposed = true;
            OnDispose();
        }

        protected virtual void OnDispose() { }
    }

    public class RXObject : DisposableWrapper { }

    public class RXClass : RXObject
    {
        internal RXClass(string dxfName) { DxfName = dxfName; }
        public string DxfName { get; }
    }

    public class Exception : System.Exception
    {
        public Exception(string errorStatus) : base(errorStatus) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
