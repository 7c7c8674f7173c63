using System;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Allows filtering of a search that is not applicable to the
    /// search string.
    /// </summary>
    public interface ICheckReportFilter<T> : IViewModelBase where T : ICheckReportItemViewModel
    {
        /// <summary>
        /// The condition that should be met to be included in the search.
        /// </summary>
        Func<T, bool> Condition { get; }

        /// <summary>
        /// True, if the condition should be applied before the search string.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Name of the filter.
        /// </summary>
        string Name { get; }
    }
}
