namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents collection of blocks in a document
    /// </summary>
    public interface IBlockTable : ISymbolTable
    {
        /// <summary>
        /// Adds a block
        /// </summary>
        /// <param name="blockTableRecord"></param>
        /// <param name="transaction"></param>
        long? Add(ITransaction transaction, IBlockTableRecord blockTableRecord);
    }
}
