/*
 * Groups BoundarySurface objects with a shared semantics dictionary. The constructor's array is
 * stored as given and exposed through the interface type IBoundarySurface.
 */
using MELDERIA.IxleRex.Interfaces.Models.BAG3D;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.Bag3D
{
    public class BoundarySurfaceGroup : IBoundarySurfaceGroup
    {
        public BoundarySurfaceGroup(BoundarySurface[] surfaces, IDictionary<string,object> semantics)
        {
            Surfaces = surfaces;
            Semantics = semantics;
        }
        public IEnumerable<IBoundarySurface> Surfaces { get; set; }

        public IDictionary<string,object> Semantics { get; set; }
    }
}
