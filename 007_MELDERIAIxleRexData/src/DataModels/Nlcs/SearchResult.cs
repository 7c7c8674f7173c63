/*
 * Bundles an id and main group with a layer, an insert and a HasBeenFound flag, all fixed in the
 * constructor and exposed through their interfaces.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class SearchResult : ISearchResult
    {
        public SearchResult(int id, string mainGroup, LayerProperties layer, NlcsInsert insert, bool hasBeenFound)
        {
            Id = id;
            MainGroup = mainGroup;
            Layer = layer;
            Insert = insert;
            HasBeenFound = hasBeenFound;
        }

        public int Id { get; }

        public string MainGroup { get; }

        public ILayerProperties Layer { get; }

        public INlcsInsert Insert { get; }

        public bool HasBeenFound { get; }
    }
}
