using System;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class DBObjectWrapper : IDBObject, IDisposable
    {
        readonly DBObject _dbObject;
        bool _disposedValue;

        public DBObjectWrapper(DBObject dbObject)
        {
            _dbObject = dbObject;
            // The handle is copied here once, so it stays readable after the wrapped object is
            // disposed.
            Handle = _dbObject.Handle.Value;
        }

        public long Handle { get; }

        public void UpgradeOpen()
        {
            _dbObject.UpgradeOpen();
        }

        /// <summary>
        /// Opens the wrapped object again through the given transaction. An object that is not
        /// yet in a database has no handle to open it by, so it is given back as it is.
        /// </summary>
        public T Unwrap<T>(ITransaction transaction)
        {
            if (_dbObject.ObjectId.IsNull)
            {
                return _dbObject is T nativeObject ? nativeObject : default(T);
            }

            return transaction.GetNativeObjectByHandle<T>(_dbObject.Handle.Value, DBObjectOpenMode.ForRead);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing, so the object is released at most once.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    DisposableHelper.DisposeAutoCADObjects(_dbObject);
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
