namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes an object specific information contained in a checked item.
    /// </summary>
    public interface ICheckReportObjectItemViewModel : ICheckReportItemViewModel
    {
        /// <summary>
        /// Readable dwg handle representation.
        /// </summary>
        string Handle { get; }

        /// <summary>
        /// True, if the object can be selected (is a physical object), false, if the object
        /// doesn't have a physical display in the Autocad environment (is not physical).
        /// </summary>
        bool CanBeSelected { get; }

        /// <summary>
        /// True, if the user has requested to select this object in the Autocad editor.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// True, if the targeted object is located on the correct layer.
        /// </summary>
        bool IsOnCorrectLayer { get; }
    }
}
