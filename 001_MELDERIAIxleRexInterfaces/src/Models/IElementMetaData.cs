/*
 * Holds metadata for a drawn element as a sequence of name and value entries.
 */
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface IElementMetaData
    {
        IEnumerable<IElementMetaDataEntry> Data { get; }
    }

    public interface IElementMetaDataEntry
    {
        /// <summary>
        /// e.g. ewkt, identificatie
        /// </summary>
        string Name { get; }

        /// <summary>
        /// e.g. POLYGON((1234 5768, 6654 3215, 3215 1253,1234 5768))
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Each entry can also be flagged for use as a header and carry its own display color.
        /// </summary>
        bool UseAsHeader { get; }

        IEntityColor DisplayColor { get; }
    }
}
