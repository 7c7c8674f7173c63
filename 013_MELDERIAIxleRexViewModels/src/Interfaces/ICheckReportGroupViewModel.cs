namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a group of results from a nlcs checker run.
    /// </summary>
    public interface ICheckReportGroupViewModel
    {
        /// <summary>
        /// Checks to see if the current page is less than <see cref="LastPage"/>.
        /// </summary>
        bool CanMoveNext { get; }

        /// <summary>
        /// Checks to see if the current page is greater than 1.
        /// </summary>
        bool CanMovePrevious { get; }

        /// <summary>
        /// The current page displayed to the user.
        /// </summary>
        int CurrentPage { get; set; }

        /// <summary>
        /// The display name of the group.
        /// </summary>
        string GroupName { get; set; }

        /// <summary>
        /// The last page with display items.
        /// </summary>
        int LastPage { get; set; }

        /// <summary>
        /// True, if more than one page is available to the user.
        /// </summary>
        bool ShowNavigationBar { get; }
    }
}
