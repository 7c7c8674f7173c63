using System;

namespace MELDERIA.IxleRex.SignalRInterface
{
    /// <summary>
    /// Contains progress information about an active job
    /// </summary>
    public class ProgressMessage
    {
        /// <summary>
        /// The ID that was supplied along with the job.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// A title that describes what progress this is, for example ProcessingData.
        /// Used to display progress estimates in a UI.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// How many data points has been processed.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Total number of data points to process.
        /// </summary>
        public int TotalNumber { get; set; }

        /// <summary>
        /// How long the entire job is estimated to take to finish.
        /// </summary>
        public TimeSpan EstimatedDuration { get; set; }
    }
}
