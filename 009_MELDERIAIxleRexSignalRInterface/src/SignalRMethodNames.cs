namespace MELDERIA.IxleRex.SignalRInterface
{
    /// <summary>
    /// Contains different method names for the MetFlex Observability hub
    /// </summary>
    public static class SignalRMethodNames
    {
        /// <summary>
        /// Notifies the hub that the task started. The hub will create a record in Firebase.
        /// </summary>
        public const string NotifyJobStarted = "NotifyJobStarted";

        /// <summary>
        /// Sends progress information to the hub.
        /// </summary>
        public const string NotifyProgress = "NotifyProgress";

        /// <summary>
        /// Notifies the hub that a job failure occured.
        /// </summary>
        public const string NotifyFailure = "NotifyFailure";

        /// <summary>
        /// Notifies the hub that a job ended.
        /// </summary>
        public const string NotifyCompletion = "NotifyCompletion";

        /// <summary>
        /// Notifies the hub that a job was cancelled.
        /// </summary>
        public const string NotifyTaskCancelled = "NotifyTaskCancelled";
    }
}
