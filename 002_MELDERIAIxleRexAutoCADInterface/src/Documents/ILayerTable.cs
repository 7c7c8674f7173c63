/*
 * Layer table that creates a layer or updates one by handle. lineTypeHandle may be null, and
 * lineWeight is an integer here, e.g. -3 for IDatabase's default of -0.03.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents the layer table
    /// </summary>
    public interface ILayerTable : ISymbolTable
    {
        long CreateLayer(ITransaction transaction, IDatabase database, string layerName, IEntityColor color, long? lineTypeHandle, int lineWeight);
        void UpdateLayer(ITransaction transaction, IDatabase database, long layerHandle, IEntityColor color, long? lineTypeHandle, int lineWeight);
    }
}
