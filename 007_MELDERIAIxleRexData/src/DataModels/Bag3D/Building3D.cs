/*
 * Model of one 3D building implementing IBuilding3D: its boundary surface groups, child buildings,
 * id, metadata and layer name, all taken from the constructor.
 */
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.BAG3D;
using MELDERIA.IxleRex.Data.Utils;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.Data.DataModels.Bag3D
{
    public class Building3D : IBuilding3D
    {
        public Building3D(IEnumerable<BoundarySurfaceGroup> boundarySurfaceGroups, 
                          IEnumerable<Building3D> children,
                          string id,
                          ElementMetaData metaData,
                          string layerName)
        {
            // Cast is lazy and wraps the given sequence instead of copying it, so each enumeration
            // of the property re-reads the caller's sequence.
            BoundarySurfaceGroups = boundarySurfaceGroups.Cast<IBoundarySurfaceGroup>();
            Children = children;
            Id = id;
            MetaData = metaData;
            LayerName = layerName;
        }

        public IEnumerable<IBoundarySurfaceGroup> BoundarySurfaceGroups { get; set; }

        public IEnumerable<IBuilding3D> Children { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// MetaData has no setter, so only the constructor can set it, while the other properties
        /// can be replaced afterwards.
        /// </summary>
        public IElementMetaData MetaData { get; }

        public string LayerName { get; set; }
    }
}
