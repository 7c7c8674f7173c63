/*
 * Block attribute linked by handle to its definition and to its reference. Value and
 * ReferenceHandle are settable, and UpdateReference takes a transaction.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;

namespace MELDERIA.IxleRex.AutoCADInterface.Entities
{
    /// <summary>
    /// Represents attribute for BlockReference
    /// </summary>
    public interface IBlockAttribute
    {
        long ReferenceHandle { get; set; }
        string Name { get; }
        long DefinitionHandle { get; }
        string Value { get; set; }
        void UpdateReference(ITransaction transaction);
    }
}
