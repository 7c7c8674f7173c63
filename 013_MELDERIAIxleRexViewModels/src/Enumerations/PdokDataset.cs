namespace MELDERIA.IxleRex.ViewModels.Enumerations
{
    /// <summary>
    /// The available pdok datasets.
    /// </summary>
    public enum PdokDataset
    {
        /// <summary>
        /// Dataset chosen for a public map data request.
        /// </summary>
        Bgt,
        Brk,
        Aerial,
        Gwsw,
    }
}
