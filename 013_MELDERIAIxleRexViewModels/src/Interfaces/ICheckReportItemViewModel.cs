using System.Collections.Generic;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes the basic information contained in a checked item.
    /// </summary>
    public interface ICheckReportItemViewModel
    {
        /// <summary>
        /// Color name/value of the style/layer.
        /// </summary>
        IEntityColor Color { get; }

        /// <summary>
        /// Object name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Error messages that must be shown to the user for correction.
        /// </summary>
        IEnumerable<string> ErrorMessages { get; }
        
        /// <summary>
        /// True, if the item is part of the nl cad-set.
        /// </summary>
        bool IsNlcsStandard { get; }

        /// <summary>
        /// True, if the item has no errors.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// True, if the color is nlcs compliant.
        /// </summary>
        bool IsValidColor { get; }

        /// <summary>
        /// True, if the line type is nlcs compliant.
        /// </summary>
        bool IsValidLineType { get; }

        /// <summary>
        /// True, if the line weight is nlcs compliant.
        /// </summary>
        bool IsValidLineWeight { get; }

        /// <summary>
        /// Name of the layer containing the check report item.
        /// </summary>
        string LayerName { get; }

        /// <summary>
        /// Line type of the object.
        /// </summary>
        string LineType { get; }

        /// <summary>
        /// Line weight of the object.
        /// </summary>
        double LineWeight { get; }

        /// <summary>
        /// File name of the drawing containing the layer.
        /// </summary>
        string Source { get; }
    }
}
