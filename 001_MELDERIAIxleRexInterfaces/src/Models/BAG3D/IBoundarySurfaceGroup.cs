using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models.BAG3D
{
    /// <summary>
    /// Group of boundary surfaces that are of the same type
    /// </summary>
    public interface IBoundarySurfaceGroup
    {
        /// <summary>
        /// Metadata that determines which type of surface the surfaces in the group are
        /// </summary>
        IDictionary<string, object> Semantics { get; }

        /// <summary>
        /// Boundary surfaces of the same type
        /// </summary>
        IEnumerable<IBoundarySurface> Surfaces { get; }
    }
}
