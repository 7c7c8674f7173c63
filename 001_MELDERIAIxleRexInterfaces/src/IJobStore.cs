using System;
using System.IO;
using System.Threading;

namespace MELDERIA.IxleRex.Interfaces
{
    /// <summary>
    /// Keeps cancellable background jobs by Guid so a later request can cancel one or fetch its
    /// result file.
    /// </summary>
    public interface IJobStore
    {
        /// <summary>
        /// Store a new job and return the unique id
        /// </summary>
        /// <param name="cancellationTokenSource">Cancellation token source for the job to be cancelled</param>
        Guid SaveJob(CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Cancel a job with the given id
        /// </summary>
        bool CancelJob(Guid guid);

        /// <summary>
        /// Remove a job with the given id from the store
        /// </summary>
        void Remove(Guid id);

        /// <summary>
        /// Mark the job as done and remove the token source (as the job is cancellable).
        /// </summary>
        /// <param name="filePath">File that will be the result of the job.</param>
        /// <returns>True if found, false otherwise.</returns>
        bool SaveFileResult(Guid guid, string filePath);

        /// <summary>
        /// Retrieve the filename of the result of a job.
        /// </summary>
        /// <returns>Null if not found</returns>
        string GetBlobName(Guid id);
    }
}
