using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Adds functionality specific to the BGT mapping.
    /// </summary>
    public interface IEditBgtMappingViewModel : IEditMappingViewModel
    {
        /// <summary>
        /// The BGT mapping the view model is based on.
        /// </summary>
        IBgtMapping BgtMapping { get; }
    }
}
