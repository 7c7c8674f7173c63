namespace MELDERIA.IxleRex.SignalRInterface
{
    /// <summary>
    /// Contains information about the cloud job that will be uploaded.
    /// The SignalR hub uses this data to create a new job in Firebase.
    /// </summary>
    public class CloudJobData
    {
        /// <summary>
        /// The ID that was supplied along with the job.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// The name of the job. Often the drawing name.
        /// </summary>
        public string JobName { get; set; }

        /// <summary>
        /// The title of the job type. Usually the name of the SubCADIT program.
        /// </summary>
        public string JobTitle { get; set; }

        /// <summary>
        /// The number of parallel tasks the job will run.
        /// </summary>
        public int NumberOfTasks { get; set; }

        /// <summary>
        /// The handle (HEX) of the entity that was used as the job boundary, if any.
        /// </summary>
        public string BoundaryHandle { get; set; }

        /// <summary>
        /// The decimal value of the boundary handle, if any.
        /// </summary>
        public long? BoundaryHandleValue { get; set; }
    }
}
