namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the check report results for all nlcs checked layers.
    /// </summary>
    public interface ICheckReportLayerChapter : ICheckReportChapter<ICheckReportLayerItemViewModel>
    {
        /// <summary>
        /// Shows layers with an incorrect color.
        /// </summary>
        bool FilterLayers_IncorrectColor { get; set; }

        /// <summary>
        /// Shows layers with an incorrect name.
        /// </summary>
        bool FilterLayers_IncorrectLayerName { get; set; }

        /// <summary>
        /// Shows layers with an incorrect line type.
        /// </summary>
        bool FilterLayers_IncorrectLineType { get; set; }

        /// <summary>
        /// Shows layers with an incorrect line weight.
        /// </summary>
        bool FilterLayers_IncorrectLineWeight { get; set; }

        /// <summary>
        /// True, if checker results considered correct should be shown in the report.
        /// </summary>
        bool ShowCorrectLayers { get; set; }
    }
}
