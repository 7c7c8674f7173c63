namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes layer specific information contained in a checked item.
    /// </summary>
    public interface ICheckReportLayerItemViewModel : ICheckReportItemViewModel
    {
        /// <summary>
        /// True, if the layer name is nlcs compliant.
        /// </summary>
        bool IsValidLayerName { get; }
    }
}
