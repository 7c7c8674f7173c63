namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// Layer result with its own name check on top of the shared checks.
    /// </summary>
    public interface ICheckedLayerItem : ICheckedItem
    {
        /// <summary>
        /// Indciates if the LAAG specific checks are valid.
        /// </summary>
        bool IsLayerNameValid { get; set; }
    }
}
