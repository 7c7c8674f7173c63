namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the check report results for all nlcs checked text styles.
    /// </summary>
    public interface ICheckReportStyleChapter : ICheckReportChapter<ICheckReportStyleItemViewModel>
    {
        /// <summary>
        /// True, if checker results that pass should be shown in the report.
        /// </summary>
        bool ShowCorrectStyles { get; set; }
    }
}
