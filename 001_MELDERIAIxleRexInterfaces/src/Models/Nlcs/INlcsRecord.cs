using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;

namespace MELDERIA.IxleRex.Interfaces.Models.Nlcs
{
    /// <summary>
    /// One record in the library tree.
    /// </summary>
    public interface INlcsRecord
    {
        int Id { get; }

        string Name { get; }

        /// <summary>
        /// Type of object this is; either a "Object", "Symbol", "Hatching" or "Folder"
        /// </summary>
        NlcsRecordType Type { get; }

        /// <summary>
        /// Tells whether the record has child records below it.
        /// </summary>
        bool HasChildren { get; }

        /// <summary>
        /// Hatching and symbol info matter only for their record types.
        /// </summary>
        string SymbolInfo { get; }

        string HatchingInfo { get; }
         
        string MainGroup { get; }

        /// <summary>
        /// Null for top-level records.
        /// </summary>
        int? ParentId { get; }

        string ParentMainGroup { get; }
    }
}
