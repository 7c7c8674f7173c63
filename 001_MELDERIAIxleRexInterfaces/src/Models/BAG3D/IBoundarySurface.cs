using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models.BAG3D
{
    /// <summary>
    /// Boundary surface of a BAG3D-object
    /// </summary>
    public interface IBoundarySurface
    {
        /// <summary>
        /// Points that determine the 3D-boundary of the object
        /// </summary>
        IEnumerable<ICoordinate> BoundaryPoints { get; }

        /// <summary>
        /// Metadata of the boundary surface
        /// </summary>
        IDictionary<string, object> Semantics { get; }

        /// <summary>
        /// Name of the SURF-layer to which the boundary surface shall be added, must comply to Nlcs-naming
        /// </summary>
        string LayerName { get; }
    }
}
