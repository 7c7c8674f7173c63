/*
 * Wraps a database transaction. Objects are fetched by handle, either as wrappers or as native
 * objects, and are opened ForRead unless another mode is given. New objects go through
 * AddNewlyCreatedDBObject, and Commit or Abort ends the work. Because it is IDisposable, it
 * belongs in a using block.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents a in DB registered database transaction
    /// </summary>
    public interface ITransaction : IDisposable
    {
        void Abort();
        void AddNewlyCreatedDBObject<T>(T newObject, bool moveToBottom = false);
        T GetObjectByHandle<T>(long objectHandle, DBObjectOpenMode openMode = DBObjectOpenMode.ForRead);
        T GetNativeObjectByHandle<T>(long objectHandle, DBObjectOpenMode openMode = DBObjectOpenMode.ForRead, bool openErased = false);
        void Commit();
    }
}
