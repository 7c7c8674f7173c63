namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents a block table record
    /// </summary>
    public interface IBlockTableRecord : IDBObject
    {
        /// <summary>
        /// Adds entity
        /// </summary>
        /// <param name="newObject"></param>
        /// <returns></returns>
        long AppendEntity<T>(T newObject);

        /// <summary>
        /// Gets draw order dictionary handle
        /// </summary>
        long DrawOrderTableHandle { get; }

        /// <summary>
        /// Gets name of the block
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Instructs if it is layout
        /// </summary>
        bool IsLayout { get; }

        /// <summary>
        /// Instructs if it is anonymous block
        /// </summary>
        bool IsAnonymous { get; }
    }
}
