/*
 * A filter that lists NLCS objects by main group and name.
 */
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface INlcsObjectFilter
    {
        IEnumerable<INlcsObjectIdentifier> Objects { get; set; }
    }
}
