namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents a symbol table
    /// </summary>
    public interface ISymbolTable : IDBObject
    {
        /// <summary>
        /// Returns the handle of the record with the given name.
        /// </summary>
        long GetHandle(string symbolName);
        /// <summary>
        /// Tests whether the table has the name. Check this before GetHandle.
        /// </summary>
        bool Has(string blockName);
    }
}
