using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models.BAG3D
{
    /// <summary>
    /// Object of the BAG3D-dataset, representing a BAG building
    /// </summary>
    public interface IBuilding3D
    {
        /// <summary>
        /// Boundary surface groups combined, a clone is created if more groups are used for the object.
        /// </summary>
        IEnumerable<IBoundarySurfaceGroup> BoundarySurfaceGroups { get; set; }

        /// <summary>
        /// Group of cloned BAG buildings since the object is placed in a different reference/plane
        /// </summary>
        IEnumerable<IBuilding3D> Children { get; set; }

        /// <summary>
        /// Id of the BAG building or children (with their own id e.g. <id>_D1)
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Metadata of the BAG building, Id is not included since that belongs to the entity itself (because adding an id to it is not recognized as BAG object)
        /// </summary>
        IElementMetaData MetaData { get; }

        /// <summary>
        /// Nlcs compliant layer name of the building, only Category needs to be set
        /// </summary>
        string LayerName { get; }
    }
}
