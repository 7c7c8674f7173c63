namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// Object result that can be traced back to its entity in the drawing.
    /// </summary>
    public interface ICheckedObjectItem : ICheckedItem
    {
        /// <summary>
        /// Entity handle of the object in the drawing.
        /// </summary>
        long Handle { get; set; }

        /// <summary>
        /// Indicates whether the object is valid if compared to the NLCS-standard.
        /// </summary>
        bool IsOnCorrectLayer { get; set; }
    }
}
