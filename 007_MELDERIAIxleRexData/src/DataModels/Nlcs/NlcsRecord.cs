/*
 * Settable record of one NLCS entry: id, name, main group, record type, a children flag, symbol
 * and hatching info, and an optional parent.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class NlcsRecord : INlcsRecord
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string MainGroup { get; set; }

        public NlcsRecordType Type { get; set; }

        public bool HasChildren { get; set; }

        public string SymbolInfo { get; set; }

        public string HatchingInfo { get; set; }

        /// <summary>
        /// Nullable, so a record without a parent carries null here instead of an id.
        /// </summary>
        public int? ParentId { get; set; }

        public string ParentMainGroup { get; set; }
    }
}
