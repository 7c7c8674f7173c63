using MELDERIA.IxleRex.Interfaces.Enumerations;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// Result for one checked item: its validity flags and the values to apply when fixing it.
    /// </summary>
    public interface ICheckedItem
    {
        IEntityColor Color { get; set; }

        string DisplayName { get; set; }

        IEnumerable<string> ErrorMessages { get; set; }

        /// <summary>
        /// Kind of entity the item belongs to.
        /// </summary>
        NLCSEntityType EntityType { get; set; }

        bool IsNlcsStandard { get; set; }

        /// <summary>
        /// Overall result, apart from the separate colour, line type and weight flags below.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Whether the color has to be fixed or not.
        /// </summary>
        bool IsValidColor { get; set; }

        /// <summary>
        /// Whether the line type has to be fixed or not.
        /// </summary>
        bool IsValidLineType { get; set; }

        /// <summary>
        /// Whether the lineweight has to be fixed or not.
        /// </summary>
        bool IsValidLineWeight { get; set; }

        /// <summary>
        /// Whether the attribute can be fixed or not.
        /// </summary>
        bool CanBeFixed { get; set; }

        /// <summary>
        /// Fix values take effect only where the matching validity flag is false.
        /// </summary>
        IEntityColor FixColor { get; set; }

        string FixLineType { get; set; }
        
        double FixLineWeight { get; set; }

        /// <summary>
        /// Whether the item was inserted manually or not.
        /// </summary>
        bool IsExternal { get; }

        /// <summary>
        /// Layer the item is on.
        /// </summary>
        string LayerName { get; set; }

        string LineType { get; set; }

        double LineWeight { get; set; }

        /// <summary>
        /// Layer, object, style e.g., as found in the drawing.
        /// </summary>
        string Source { get; set; }
    }
}
