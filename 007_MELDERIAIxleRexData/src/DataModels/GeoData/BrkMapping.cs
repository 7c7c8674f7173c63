/*
 * Plain settable record linking a BRK layer and object name to an NLCS object id, keyed by Id.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.GeoData
{
    public class BrkMapping : IBrkMapping
    {
        public int Id { get; set; }

        public string Layer { get; set; }

        public int NlcsObjectId { get; set; }

        public string Object { get; set; }
    }
}
