/*
 * Wraps an AutoCAD Transaction, and optionally a DocumentLock, behind ITransaction. New objects
 * are registered through it, and objects are opened by handle either as wrappers from
 * EntityWrapperFactory or as native objects. The caller ends the work with Commit or Abort.
 * Lookups by handle log failures and return default(T) rather than throwing, so callers must check
 * the result. Dispose hands the transaction and lock to DisposableHelper and clears every field,
 * so no member can be used afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using System;
using System.Linq;
using static Autodesk.AutoCAD.DatabaseServices.SectionType;
using Color = Autodesk.AutoCAD.Colors.Color;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public partial class TransactionWrapper : ITransaction, IDisposable
    {
        private IDatabase _database;

        private bool _disposedValue;

        private Transaction _transaction;
        /// <summary>
        /// Null when the constructor was given no lock.
        /// </summary>
        private DocumentLock _documentLock;

        public TransactionWrapper(IDatabase database, Transaction transaction, DocumentLock? documentLock = null)
        {
            _database = database;
            _transaction = transaction;
            _documentLock = documentLock;
        }

        /// <summary>
        /// Entities are appended to the record at the database's current space and then registered
        /// with the transaction. Other database objects are only registered. Any T that is not a
        /// DBObject is rejected.
        /// </summary>
        public void AddNewlyCreatedDBObject<T>(T newObject, bool moveToBottom = false)
        {
            if (newObject is DBObject dbObject)
            {
                try
                {
                    if (newObject is Entity entity)
                    {
                        // Opened for write because appending an entity changes the record.
                        var blockTableRecord = GetObjectByHandle<IBlockTableRecord>(_database.CurrentSpaceHandle, DBObjectOpenMode.ForWrite);
                        blockTableRecord.AppendEntity(entity);

                        _transaction.AddNewlyCreatedDBObject(dbObject, true);

                        if (moveToBottom)
                        {
                            // The entity's ObjectId exists only after AppendEntity, so the
                            // draw-order change has to come after it. Passing false means an
                            // erased draw-order table is not opened.
                            var drawOrderTable = GetNativeObjectByHandle<DrawOrderTable>(blockTableRecord.DrawOrderTableHandle, DBObjectOpenMode.ForWrite, false);

                            ObjectIdCollection objectIdCollection = new ObjectIdCollection();
                            objectIdCollection.Add(entity.ObjectId);

                            drawOrderTable.MoveToBottom(objectIdCollection);
                        }
                    }
                    else
                    {
                        _transaction.AddNewlyCreatedDBObject(dbObject, true);
                    }
                }
                catch (Exception)
                {

                }               
            }
            else
            {
                // Thrown outside the try block, so it reaches the caller instead of being caught.
                throw new ArgumentException($"Object of type {typeof(T)} is not a valid AutoCAD database type.");
            }
        }

        public void Commit()
        {
            _transaction.Commit();
        }

        public void Abort()
        {
            _transaction.Abort();
        }

        public T GetObjectByHandle<T>(long objectHandle, DBObjectOpenMode openMode)
        {
            try
            {
                // The database turns the numeric handle into the ObjectId that
                // Transaction.GetObject needs.
                ObjectId objectId = (ObjectId)(_database.ConvertToObjectId(objectHandle));

                // The native object is wrapped first, and the wrapper's type is what gets matched
                // against T.
                IDBObject dbObject = EntityWrapperFactory.CreateEntityWrapper(_transaction.GetObject(objectId, (OpenMode)openMode));

                if (dbObject is T variable)
                {
                    return variable;
                }

                // Thrown only to reach the catch below. A type mismatch is therefore logged and
                // returns default(T), the same as a missing object.
                throw new ArgumentException($"Object with handle {objectHandle} of type {typeof(T)} does not exist.");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Object could not be loaded. Is has possibly been removed from the database.");
                return default(T);
            }
        }

        /// <summary>
        /// Opens the native object under this transaction. Like GetObjectByHandle, any failure
        /// (unknown handle, erased object without openErased, another type) is logged and gives
        /// default(T).
        /// </summary>
        public T GetNativeObjectByHandle<T>(long objectHandle, DBObjectOpenMode openMode, bool openErased = false)
        {
            try
            {
                ObjectId objectId = (ObjectId)(_database.ConvertToObjectId(objectHandle));

                // openErased is passed through, so erased objects can be opened when the caller
                // asks for them.
                if (_transaction.GetObject(objectId, (OpenMode)openMode, openErased) is T nativeObject)
                {
                    return nativeObject;
                }

                throw new ArgumentException($"Object with handle {objectHandle} is not of type {typeof(T)}.");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Object could not be loaded. Is has possibly been removed from the database.");
                return default(T);
            }
        }

        /// <summary>
        /// _disposedValue makes a second call do nothing. The native objects are released only when
        /// called from Dispose(); otherwise only the references are dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    DisposableHelper.DisposeAutoCADObjects(_transaction, _documentLock);
                }

                _database = null;

                _transaction = null;
                _documentLock = null;

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Dispose has already released the native objects, so finalization of this instance is
            // no longer needed.
            GC.SuppressFinalize(this);
        }
    }
}
