/*
 * Result of an NLCS lookup: id, main group, layer properties, insert record and whether anything
 * was found.
 */
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    public interface ISearchResult
    {
        int Id { get; }

        string MainGroup { get; }

        ILayerProperties Layer { get; }

        INlcsInsert Insert  { get; }

        bool HasBeenFound { get; }
    }
}
