using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IDBObject : IDisposable
    {
        /// <summary>
        /// Returns value for handle
        /// </summary>
        long Handle { get; }
        /// <summary>
        /// Reopens an object that was opened for read so it can be written. Call it before changing
        /// the object.
        /// </summary>
        void UpgradeOpen();
        /// <summary>
        /// Gives back the native object, opened through the given transaction.
        /// </summary>
        T Unwrap<T>(ITransaction transaction);
    }
}
