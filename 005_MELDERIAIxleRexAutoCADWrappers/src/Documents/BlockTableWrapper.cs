/*
 * Adds block table records to the wrapped AutoCAD block table. The record is first unwrapped
 * through the transaction, and then the table is upgraded to write before adding. The new record's
 * handle comes back as a number. If the record cannot be unwrapped or any step throws, the result
 * is null, so null is the only failure signal.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using Autodesk.AutoCAD.DatabaseServices;
using BlockTableRecord = Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
using System;
using Autodesk.AutoCAD.Runtime;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class BlockTableWrapper : SymbolTableWrapper, IBlockTable
    {
        private readonly BlockTable _blockTable;
        private readonly IDatabase _database;

        public BlockTableWrapper(BlockTable blockTable, IDatabase database) : base(blockTable)
        {
            _blockTable = blockTable;
            _database = database;
        }
        public long? Add(ITransaction transaction, IBlockTableRecord blockTableRecord)
        {
            if (blockTableRecord.Unwrap<BlockTableRecord>(transaction) is { } btr)
            {
                try
                {
                    // The table may have been opened for read, so it is upgraded before Add. Add
                    // needs write access.
                    _blockTable.UpgradeOpen();
                    var handle = _blockTable.Add(btr).Handle;
                    return handle.Value;
                }
                catch (System.Exception)
                {
                    //If something went wrong while upgrading - continue anyway
                }
            }
            // Reached when unwrapping gives no BlockTableRecord or when the upgrade or the add
            // threw.
            return null;
        }
    }
}
