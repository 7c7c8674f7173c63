namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes text style specific information contained in a checked item.
    /// </summary>
    public interface ICheckReportStyleItemViewModel : ICheckReportItemViewModel
    {
        /// <summary>
        /// True, if the font is nlcs compliant.
        /// </summary>
        bool IsValidFont { get; }

        /// <summary>
        /// True, if the style name is nlcs compliant text.
        /// </summary>
        bool IsValidStyleName { get; }
        
        /// <summary>
        /// The style type, e.g. hatch, symbol, text, dimension.
        /// </summary>
        string StyleType { get; }

        /// <summary>
        /// The font of the text style.
        /// </summary>
        string TextFont { get; }
    }
}
