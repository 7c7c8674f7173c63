namespace MELDERIA.IxleRex.SignalRInterface
{
    /// <summary>
    /// Contains different progress titles that can be used for SignalR messages
    /// </summary>
    public static class ProgressTitles
    {
        /// <summary>
        /// The miner is processing its data set
        /// </summary>
        public const string ProcessingData = "ProcessingData";

        /// <summary>
        /// The miner is processing its GDAL file data.
        /// </summary>
        public const string ProcessingFile = "ProcessingFile";
    }
}
