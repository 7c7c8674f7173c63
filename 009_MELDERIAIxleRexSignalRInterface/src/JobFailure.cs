namespace MELDERIA.IxleRex.SignalRInterface
{
    /// <summary>
    /// Contains error information about a failed job
    /// </summary>
    public class JobFailure
    {
        /// <summary>
        /// The ID that was supplied along with the job.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// The job failure message
        /// </summary>
        public string ErrorMessage { get; set; }

    }
}
