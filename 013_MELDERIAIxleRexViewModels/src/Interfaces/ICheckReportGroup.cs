using System.Collections.ObjectModel;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a group to display things such as objects, layers, and text styles in the results
    /// from an nlcs checker run.
    /// </summary>
    public interface ICheckReportGroup<T> : IViewModelBase where T : ICheckReportItemViewModel
    {
        /// <summary>
        /// The group name for the collection.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// The items currently available to display to the user.
        /// </summary>
        ObservableCollection<T> VisibileList { get; }

        /// <summary>
        /// Hooks into the shared view model expander group.
        /// </summary>
        IExpanderGroupItem ExpanderGroup { get; }

        /// <summary>
        /// The number of items in a single group.
        /// </summary>
        int GroupSize { get; }

        /// <summary>
        /// Scrolls one step down in the visible list.
        /// </summary>
        void ScrollDown();

        /// <summary>
        /// Updates the current filters if the search parameters has changed.
        /// </summary>
        void UpdateFilters();
    }
}
