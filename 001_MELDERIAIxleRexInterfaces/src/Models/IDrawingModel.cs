using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Data model containing the entities to be drawn, grouped by some identifier.
    /// </summary>
    public interface IDrawingModel
    {
        /// <summary>
        /// Grouped list of all drawing items.
        /// </summary>
        Dictionary<string, IEnumerable<IDrawableEntity>> DrawingItemsPerGroup { get; set; }

        /// <summary>
        /// Number of drawing items in each group.
        /// </summary>
        Dictionary<string, int> NumberOfDrawingItemsPerGroup { get; set; }
    }
}
