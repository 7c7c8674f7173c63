namespace MELDERIA.IxleRex.ViewModels.Enumerations
{
    /// <summary>
    /// The type of a cloud job.
    /// </summary>
    public enum CloudJobType
    {
        /// <summary>
        /// Kind of cloud job, shown on the hub cloud job page.
        /// </summary>
        Map,
        Aerial,
        BAG3D,
    }
}
