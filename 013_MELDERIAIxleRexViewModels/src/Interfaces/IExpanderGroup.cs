namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the shared model expander group into a collection to store
    /// the state of all expanders new/removed at run-time.
    /// </summary>
    public interface IExpanderGroup : System.Collections.Generic.IEnumerable<IExpanderGroupItem>, System.Collections.IEnumerable, IViewModelBase
    {
        /// <summary>
        /// The items inside the group.
        /// </summary>
        System.Collections.Generic.IEnumerable<IExpanderGroupItem> Items { get; set; }

        /// <summary>
        /// Allows access to an item using an index
        /// </summary>
        IExpanderGroupItem this[int index] { get; }

        /// <summary>
        /// Allows access to an item using the name to search for
        /// </summary>
        IExpanderGroupItem this[string name] { get; }
    }
}
