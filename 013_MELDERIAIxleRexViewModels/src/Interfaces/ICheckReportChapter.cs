using System.Collections.Generic;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a report chapter created by the nlcs checker.
    /// </summary>
    public interface ICheckReportChapter<T> where T : ICheckReportItemViewModel
    {
        /// <summary>
        /// The filters associated with the chapter.
        /// </summary>
        IDictionary<string, ICheckReportFilter<T>> Filters { get; }

        /// <summary>
        /// The name of the report chapter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The report groups containing the nlcs check results.
        /// </summary>
        IEnumerable<ICheckReportGroup<T>> ReportGroups { get; }
        
        /// <summary>
        /// Tracks the maximum amount of content space used for the checker report.
        /// </summary>
        double MaximumContentSpace { get; set; }
    }
}
