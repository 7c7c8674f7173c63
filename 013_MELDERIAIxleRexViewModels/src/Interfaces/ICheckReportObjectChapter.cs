namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the check report results for all nlcs checked objects.
    /// </summary>
    public interface ICheckReportObjectChapter : ICheckReportChapter<ICheckReportObjectItemViewModel>
    {
        /// <summary>
        /// Shows objects with an incorrect color.
        /// </summary>
        bool FilterObjects_IncorrectColor { get; set; }

        /// <summary>
        /// Shows objects on an incorrect layer.
        /// </summary>
        bool FilterObjects_IncorrectLayer { get; set; }

        /// <summary>
        /// Shows objects with an incorrect line type.
        /// </summary>
        bool FilterObjects_IncorrectLineType { get; set; }

        /// <summary>
        /// Shows objects with an incorrect line weight.
        /// </summary>
        bool FilterObjects_IncorrectLineWeight { get; set; }

        /// <summary>
        /// True, if checker results that pass should be shown in the report.
        /// </summary>
        bool ShowCorrectObjects { get; set; }
    }
}
