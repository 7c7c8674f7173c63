using System.Collections.Generic;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Collection of entity cards shown in one tooltip.
    /// </summary>
    public interface IEntitiesTooltip
    {
        /// <summary>
        /// The entity tooltips to display.
        /// </summary>
        IEnumerable<IEntityTooltip> Entities { get; }
        
        /// <summary>
        /// Height of a single card, used for layout.
        /// </summary>
        int CardHeight { get; }
    }
}
