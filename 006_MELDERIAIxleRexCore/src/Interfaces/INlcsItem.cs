/*
 * Pairs an id and main group with an insert and a layer; every property except the read-only
 * PreviewUrl is settable.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface INlcsItem
    {
        int Id { get; set; }

        INlcsInsert Insert { get; set; }

        ILayerProperties Layer { get; set; }

        string MainGroup { get; set; }

        string PreviewUrl { get; }
    }
}
