/*
 * Top-level container that maps string keys to Building3D objects.
 */
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Data.DataModels.Bag3D
{
    public class Bag3DRootObject
    {
        public IDictionary<string, Building3D> Buildings { get; set; }
    }
}
