namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents a layer in the symbol table
    /// </summary>
    public interface ILayerTableRecord : IDBObject
    {
        /// <summary>
        /// Handle of the layer's line type record.
        /// </summary>
        long LinetypeHandle { get; set; }
    }
}
