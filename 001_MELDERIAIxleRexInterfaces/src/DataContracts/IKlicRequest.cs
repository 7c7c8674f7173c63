using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.DataContracts
{
    /// <summary>
    /// Settings for importing a utility notice folder, including which parts are drawn and their
    /// styles.
    /// </summary>
    public interface IKlicRequest
    {
        /// <summary>
        /// Path to the KLIC folder on the local disk.
        /// </summary>
        string KlicFolderPath { get; }

        /// <summary>
        /// Style mappings between KLIC data and IxleRex.
        /// </summary>
        IEnumerable<IKlicLayerMapping> Mappings { get; }

        /// <summary>
        /// Option to import geometry items.
        /// </summary>
        bool IncludeGeometry { get; }

        /// <summary>
        /// Option to import dimensions.
        /// </summary>
        bool IncludeDimensions { get; }

        /// <summary>
        /// Option to include the annotation layer.
        /// </summary>
        bool IncludeAnnotations { get; }

        /// <summary>
        /// Option to include the administrator in the layer name.
        /// </summary>
        bool IncludeAdministratorInLayerName { get; }

        /// <summary>
        /// Option to include the line number in the layer name.
        /// </summary>
        bool IncludeNumberInLayerName { get; }

        /// <summary>
        /// Color of the annotations
        /// </summary>
        IEntityColor AnnotationColor { get; }
    
        /// <summary>
        /// Lineweight of the annotations
        /// </summary>
        double? AnnotationLineWeight { get; }

        /// <summary>
        /// Color of the dimensions
        /// </summary>
        IEntityColor DimensionColor { get; }

        /// <summary>
        /// Lineweight of the dimensions
        /// </summary>
        double? DimensionLineWeight { get; }

        /// <summary>
        /// Color of the Ev-zone line
        /// </summary>
        IEntityColor EVZoneColor { get; }

        /// <summary>
        /// Lineweight of the Ev-zone line
        /// </summary>
        double? EVZoneLineWeight { get; }

        /// <summary>
        /// File path to the KLIC-melding folder.
        /// </summary>
        string FilePath { get; set; }
    }
}
