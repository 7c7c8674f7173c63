using MELDERIA.IxleRex.ViewModels.Enumerations;
using System;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Contains information to display on the hub cloud job page.
    /// </summary>
    public interface ICloudJob 
    {
        /// <summary>
        /// The handle of the boundary (to draw around the results when drawn in the editor).
        /// </summary>
        string BoundaryHandle { get; }

        /// <summary>
        /// Parsed <see cref="BoundaryHandle"/>, if they map to a valid value.
        /// </summary>
        long? BoundaryHandleValue { get; }

        /// <summary>
        /// The instant the job was added to the hub.
        /// </summary>
        DateTime Created { get; }

        /// <summary>
        /// The current count of execution, 
        /// </summary>
        int CurrentCount { get; set; }

        /// <summary>
        /// Current selected task in a multi job operation.
        /// </summary>
        int CurrentTaskNumber { get; set; }

        /// <summary>
        /// Container for the error message if any.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Estimated duration of the process.
        /// </summary>
        TimeSpan EstimatedDuration { get; set; }

        /// <summary>
        /// True, if the process failed (is completed).
        /// </summary>
        bool HasFailed { get; set; }

        /// <summary>
        /// True, if the process was cancelled by the user.
        /// </summary>
        bool IsCancelled { get; set; }

        /// <summary>
        /// True, if the process has finished execution.
        /// </summary>
        bool IsCompleted { get; set; }

        /// <summary>
        /// True, if the process is currently running.
        /// </summary>
        bool IsRunning { get; set; }

        /// <summary>
        /// The identifier of the job.
        /// </summary>
        string JobId { get; }

        /// <summary>
        /// Identifies the type of polygon to draw.
        /// </summary>
        string JobKey { get; }

        /// <summary>
        /// The display title of the job.
        /// </summary>
        string JobTitle { get; }

        /// <summary>
        /// Total number of tasks to perform.
        /// </summary>
        int NumberOfTasks { get; }

        /// <summary>
        /// Describes the current task being processed.
        /// </summary>
        string TitleCurrentTask { get; set; }

        /// <summary>
        /// Describes the end amount of tasks to perform.
        /// </summary>
        int TotalCount { get; set; }

        /// <summary>
        /// The type of job currently being processed.
        /// </summary>
        CloudJobType Type { get; }
        /// <summary>
        /// IsDownloading and HasDownloaded track fetching the job result; CanDownload is read-only
        /// and decides whether a download may start.
        /// </summary>
        bool IsDownloading { get; set; }
        bool CanDownload { get; }
        bool HasDownloaded { get; set; }
    }
}
