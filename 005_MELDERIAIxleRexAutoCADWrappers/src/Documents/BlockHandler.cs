/*
 * Inserts a drawing file into a target database as a block reference. The public InsertBlock reads
 * the file into a side database and works out one uniform scale from the two drawings' units and
 * the caller's factor. It then opens the target block table for write. The private overload reuses
 * or creates the block definition by name, builds the reference, attaches metadata, unit and
 * rotation, and registers it with the transaction. It returns a wrapper, or null on failure. A
 * missing file does not throw: it is logged and reported to the user with choices.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Utils;
using System;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class BlockHandler : IBlockHandler
    {
        private readonly IProcessHandler _processHandler;
        private readonly IServiceContainer _serviceContainer;

        public BlockHandler(IProcessHandler processHandler, IServiceContainer serviceContainer)
        {
            _processHandler = processHandler;
            _serviceContainer = serviceContainer;
        }
        /// <summary>
        /// Returns null when the file does not exist or no block definition can be obtained, so
        /// callers must check the result. Rotation goes straight to BlockReference.Rotation, which
        /// AutoCAD takes in radians.
        /// </summary>
        public IBlockReference InsertBlock(ITransaction transaction, IDatabase database, IEditor editor, string filePath, double scaleFactor, IElementMetaData metaData = null, ICoordinate insertionPoint = null,
            double rotation = 0)
        {
            if (System.IO.File.Exists(filePath))
            {
                // The side database has no default drawing and no document. Because of the using
                // declaration it stays open until the private overload has copied the definition
                // out of it, and it is disposed on return.
                using var blockDatabase = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                blockDatabase.ReadDwgFile(filePath, System.IO.FileShare.Read, true, null);
                // Only the two drawings' units matter here. For example, with a conversion factor
                // of 0.001 and a scaleFactor of 2, every axis is scaled by 0.002.
                var scaleValue = UnitHelper.GetConversionFactor(Conversions.ConvertToUnits(blockDatabase.Insunits), database.Units);
                var scale = scaleValue * scaleFactor;
                var autocadScale = new Autodesk.AutoCAD.Geometry.Scale3d(scale);
                var blockTable = transaction.GetObjectByHandle<IBlockTable>(database.BlockTableHandle, DBObjectOpenMode.ForWrite);
                // The file name without extension, in upper case, is the block name, so "pump.dwg"
                // gives "PUMP". Files with the same stem in different folders therefore share
                // whichever definition was inserted first.
                var blockName = System.IO.Path.GetFileNameWithoutExtension(filePath).ToUpper();
                return InsertBlock(transaction, database, editor, new DatabaseWrapper(blockDatabase, _serviceContainer), blockTable, filePath, blockName, autocadScale, metaData, insertionPoint, rotation);
            }
            Logger.LogAction(LogLevel.LogError, $"Symbol file {filePath} could not be found");
            // The user is offered three choices: open the log, open the FAQ page, or close the
            // application, where the third option carries the extra true flag.
            MessageHandler.Instance?.ShowMessage(new List<IMessageOption>
            {
                new MessageOption (Logger.OpenLogFile, SymbolNotFoundOption.OpenLog),
                new MessageOption (() => ProcessHandler.StartFromUri(Links.WebsiteFAQ), SymbolNotFoundOption.Help),
                new MessageOption(() => _processHandler.CloseApplication(true), SymbolNotFoundOption.Restart, true)},
                "BlockHandler_FileNotFound");
            return null;
        }

        private IBlockReference InsertBlock(ITransaction transaction, IDatabase database, IEditor editor, IDatabase blockDatabase, IBlockTable blockTable, string blockFilePath, string blockName, Autodesk.AutoCAD.Geometry.Scale3d scale, IElementMetaData metaData, ICoordinate insertionPoint = null, double rotation = 0)
        {
            long? blockHandle;
            // An existing definition with this name is used as it is. The side database is then
            // read only for its units.
            if (blockTable.Has(blockName))
            {
                blockHandle = blockTable.GetHandle(blockName);
            }
            else
            {
                //Inserting to DB means copying current block-definition to this DB, if it doesn't already exist in the DB.
                blockHandle = database.CreateBlockDefinition(transaction, blockDatabase, blockFilePath, blockName);
            }
            // A null handle means no definition could be created, and then nothing is added.
            if (blockHandle != null)
            {
                var blockId = (Autodesk.AutoCAD.DatabaseServices.ObjectId)database.ConvertToObjectId(blockHandle.Value);
                // With no insertion point the block goes at the origin. The point is converted
                // between meters and the drawing's units before it is placed.
                insertionPoint ??= new Coordinate(0, 0, 0);
                var blockReference = new Autodesk.AutoCAD.DatabaseServices.BlockReference(insertionPoint.ConvertToLocalUnits3d(database.Units, Units.Meters), blockId) { ScaleFactors = scale };
                blockReference.AddEntityMetaData(transaction, database, metaData);
                //Assign the current block's unit, for later use.
                blockReference.BlockUnit = blockDatabase.Units.ConvertToUnitsValue();
                blockReference.Rotation = rotation;

                // Registering the new reference with the transaction ties it to that transaction's
                // commit or abort.
                transaction.AddNewlyCreatedDBObject(blockReference);

                // Return Block Reference Wrapper
                return new BlockReferenceWrapper(blockReference, database, editor);
            }
            return null;
        }
    }
}
