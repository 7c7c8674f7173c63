using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Adds the BRK mapping on top of the shared override editing.
    /// </summary>
    public interface IEditBrkMappingViewModel : IEditMappingViewModel
    {
        /// <summary>
        /// The BRK mapping the view model is based on.
        /// </summary>
        IBrkMapping BrkMapping { get; }
    }
}
