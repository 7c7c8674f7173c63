using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// One block offered for selection in the custom insert dialog.
    /// </summary>
    public interface IBlockPreview
    {
        /// <summary>
        /// The handle of the block.
        /// </summary>
        long Handle { get; }

        /// <summary>
        /// Name of the block.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Thumbnail of the block.
        /// </summary>
        ImageSource Thumbnail { get; }
    }
}
