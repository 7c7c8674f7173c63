/*
 * Block insertion from a file path: the caller supplies an open transaction, database and editor,
 * and gets back the inserted block reference.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IBlockHandler
    {
        IBlockReference InsertBlock(ITransaction transaction, IDatabase database, IEditor editor, string filePath, double scale, IElementMetaData metaData = null, ICoordinate insertionPoint = null, double rotation = 0);
    }
}
