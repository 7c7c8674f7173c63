namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Stores the data (expanding status and name) for a shared expander.
    /// </summary>
    public interface IExpanderGroupItem : IViewModelBase
    {
        /// <summary>
        /// True, if the expander should expander in the view.
        /// </summary>
        bool ShowContent { get; set; }

        /// <summary>
        /// The name of the expander.
        /// </summary>
        string Name { get; }
    }
}
