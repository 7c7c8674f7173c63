namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a single compiled result of an analysis.
    /// </summary>
    public interface IAnalysisResultViewModel
    {
        /// <summary>
        /// Number of occurrences of the result.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Description of the result.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Handle of the block used as image of the result.
        /// </summary>
        long ImageBlockHandle { get; }

        /// <summary>
        /// Key identifying the result.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// The formatted total area.
        /// </summary>
        string TotalArea { get; }

        /// <summary>
        /// The formatted total length.
        /// </summary>
        string TotalLength { get; }
    }
}
