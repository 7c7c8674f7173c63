/*
 * Wraps an AutoCAD Database behind the IDatabase interface and converts between the long handle
 * values used by callers and native ObjectIds. StartTransaction returns a TransactionWrapper bound
 * to this wrapper, and most methods take such a transaction to open tables and records by handle.
 * The class lists, erases, inserts and exports blocks, attaches, binds and reloads external
 * references, and registers raster images. It also creates or updates layers, linetypes, text
 * styles, dimension styles and multileader styles. The style methods get a text style from the
 * service container, commit the text style and arrow lookup in their own transactions, and then
 * write the dimension or multileader style in a further transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Core;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using IServiceContainer = MELDERIA.IxleRex.AutoCADInterface.IServiceContainer;
using Units = MELDERIA.Desktop.Common.Enumerations.Units;

namespace MELDERIA.IxleRex.AutoCADWrappers.Documents
{
    public class DatabaseWrapper : IDatabase
    {
        #region Properties / Fields
        /// <summary>
        /// Native database that every member reads or writes; it may be null when constructed, but
        /// most members dereference it without a check.
        /// </summary>
        private readonly Database _database;
        /// <summary>
        /// Used to resolve the text style service on each access and passed to the temporary
        /// wrapper that SaveBlockToFile builds around a new database.
        /// </summary>
        private readonly IServiceContainer _serviceContainer;

        /// <summary>
        /// Despite its name, this returns block table records rather than references. Each record
        /// is opened read-only through the wrapper transaction.
        /// </summary>
        public IEnumerable<IBlockTableRecord> LoadBlockReferences(ITransaction transaction, bool includeLayouts, bool includeAnonymous)
        {
            List<IBlockTableRecord> documentBlockTableRecords = new List<IBlockTableRecord>();

            // The native table is opened only to enumerate its ObjectIds. Each record is then
            // reopened as a wrapped IBlockTableRecord by handle value.
            BlockTable blockTable = transaction.GetNativeObjectByHandle<BlockTable>(BlockTableHandle, DBObjectOpenMode.ForRead);

            foreach (ObjectId id in blockTable)
            {
                IBlockTableRecord record = transaction.GetObjectByHandle<IBlockTableRecord>(id.Handle.Value, DBObjectOpenMode.ForRead);

                // The two filters combine, so with both flags false only named, non-layout block
                // definitions are returned.
                if (includeAnonymous || !record.IsAnonymous)
                {
                    if (includeLayouts || !record.IsLayout)
                    {
                        documentBlockTableRecords.Add(record);
                    }
                }
            }

            return documentBlockTableRecords;
        }

        /// <summary>
        /// Exports the block definition called name as a standalone drawing at filePath. Its
        /// geometry is centred on the origin and its units are set to millimetres. Nothing happens
        /// when the block does not exist.
        /// </summary>
        public void SaveBlockToFile(string filePath, string name)
        {
            BlockTableRecord blockTableRecord = null;
            ObjectIdCollection objectIdCollection = new ObjectIdCollection();

            // This read-only lookup is never committed. The collected ObjectId stays valid after
            // the transaction ends, so it can feed the clone step below.
            using (var transaction = StartTransaction())
            {
                var blockTable = transaction.GetObjectByHandle<IBlockTable>(BlockTableHandle, DBObjectOpenMode.ForRead);

                if (blockTable.Has(name))
                {
                    var outputTableRecordId = blockTable.GetHandle(name);
                    blockTableRecord = transaction.GetNativeObjectByHandle<BlockTableRecord>(outputTableRecordId, DBObjectOpenMode.ForRead);

                    if (blockTableRecord != null)
                    {
                        objectIdCollection.Add(blockTableRecord.Id);
                    }
                }
            }

            if (blockTableRecord != null)
            {
                // A fresh in-memory database receives the clone. It is wrapped so that the same
                // handle-based transaction helpers work on it.
                using (Database database = new Database())
                {
                    using (DatabaseWrapper outputWrapper = new DatabaseWrapper(database, _serviceContainer))
                    {
                        using (var transaction = outputWrapper.StartTransaction())
                        {
                            var outputBlockTable = transaction.GetObjectByHandle<IBlockTable>(outputWrapper.BlockTableHandle, DBObjectOpenMode.ForWrite);
                            ObjectId owner = (ObjectId)outputWrapper.ConvertToObjectId(outputWrapper.BlockTableHandle);
                            // Clones the source block record into the new database's block table.
                            // DuplicateRecordCloning.Ignore keeps any record that already exists
                            // there under the same name.
                            _database.WblockCloneObjects(objectIdCollection, owner, new IdMapping(), DuplicateRecordCloning.Ignore, false);

                            // The clone receives a new handle in the target database, so it is
                            // looked up again by name.
                            var outputHandle = outputBlockTable.GetHandle(name);
                            blockTableRecord = transaction.GetNativeObjectByHandle<BlockTableRecord>(outputHandle, DBObjectOpenMode.ForWrite);

                            // A temporary reference at the origin lets the block's bounding box be
                            // measured and moved before it is exploded into loose entities.
                            using (var blockReference = new BlockReference(Point3d.Origin, blockTableRecord.Id))
                            {
                                transaction.AddNewlyCreatedDBObject(blockReference, false);

                                Point3d minPoint = blockReference.Bounds.Value.MinPoint;
                                Point3d maxPoint = blockReference.Bounds.Value.MaxPoint;

                                // The centre of the bounds on the XY plane. For example, bounds
                                // from (10,20) to (30,60) give midpoint (20,40,0), and the vector
                                // to the origin is (-20,-40,0), so the reference moves to sit
                                // centred on the origin.
                                var midPoint = new Point3d((maxPoint.X + minPoint.X) / 2.0, (maxPoint.Y + minPoint.Y) / 2.0, 0.0);
                                var origin = midPoint.GetVectorTo(Point3d.Origin);
                                var transform = Matrix3d.Displacement(origin);
                                blockReference.TransformBy(transform);

                                DBObjectCollection objectCollection = new DBObjectCollection();
                                // Explode copies the moved geometry into new entities, which are
                                // then registered with the transaction before the reference and
                                // the definition are erased.
                                blockReference.Explode(objectCollection);

                                foreach (Entity entity in objectCollection)
                                {
                                    transaction.AddNewlyCreatedDBObject(entity, false);
                                }

                                blockReference.Erase();
                            }
                            blockTableRecord.Erase();
                            // Recomputes the drawing extents after the geometry has changed,
                            // before units are set, the transaction is committed and the file is
                            // saved in the current DWG format.
                            database.UpdateExt(true);
                            database.Insunits = UnitsValue.Millimeters;
                            transaction.Commit();
                            database.SaveAs(filePath, DwgVersion.Current);
                        }
                    }
                }
            }
        }


        public event Action SaveComplete;
        private bool _disposedValue;
        /// <summary>
        /// These handle properties read the native ids live. LayerTableHandle is captured once in
        /// the constructor and stays 0 when no database was supplied.
        /// </summary>
        public long CurrentSpaceHandle { get => _database.CurrentSpaceId.Handle.Value; }
        public long LayerTableHandle { get; }
        public long BlockTableHandle { get => _database.BlockTableId.Handle.Value; }
        public long LineTypeByLayerHandle { get => _database.ByLayerLinetype.Handle.Value; }
        public Units Units
        {
            get
            {
                try
                {
                    // Returns 0 (the default Units value) when the database has been disposed or
                    // the insertion units cannot be converted. Callers therefore never see an
                    // exception from this getter.
                    if (!_database.IsDisposed)
                    {
                        return _database.Insunits.ConvertToUnits();
                    }

                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public string CurrentTextStyle
        {
            get
            {
                // Reads and writes the TEXTSTYLE system variable through the application object
                // rather than through this wrapper's database.
                return (string)AcadApplication.GetSystemVariable("TEXTSTYLE");
            }

            set
            {
                AcadApplication.SetSystemVariable("TEXTSTYLE", value);
            }
        }

        /// <summary>
        /// The service is resolved from the container on every access, not cached.
        /// </summary>
        private INlcsService NlcsService => _serviceContainer.GetService<INlcsService>();
        #endregion
        public DatabaseWrapper(Database database, IServiceContainer serviceContainer)
        {
            _database = database;
            _serviceContainer = serviceContainer;
            // A null database is accepted. In that case no layer table handle is stored and no
            // save event is wired.
            if (database != null)
            {
                LayerTableHandle = database.LayerTableId.Handle.Value;
            }

            if (_database != null)
            {
                // The native SaveComplete event is forwarded as the argument-less SaveComplete of
                // this wrapper.
                _database.SaveComplete += (s, e) => SaveComplete?.Invoke();
            }
        }

        #region Methods
        /// <summary>
        /// Each call starts a new native transaction. The returned wrapper must be committed to
        /// keep changes and disposed to end the transaction.
        /// </summary>
        public ITransaction StartTransaction()
        {
            TransactionManager transactionManager = _database.TransactionManager;
            Transaction transaction = transactionManager.StartTransaction();

            return new TransactionWrapper(this, transaction);
        }

        /// <summary>
        /// Registers the image file as a raster image definition keyed by its file name without
        /// extension. It returns the dictionary entry handle, or null when the file does not exist.
        /// </summary>
        public long? AddImageFromFile(ITransaction transaction, string filePath)
        {
            if (File.Exists(filePath))
            {
                var fileName = Path.GetFileNameWithoutExtension(filePath);

                var dictionary = GetImageDictionary(transaction);
                // The key ignores the extension, so after "logo.png" is added, a later "logo.jpg"
                // returns the existing entry's handle and is not added.
                if (dictionary.ContainsEntry(fileName))
                {
                    return dictionary.GetEntryHandle(fileName);
                }

                var gwwCurDir = Path.GetDirectoryName(_database.Filename);
                var candidateDir = Path.GetDirectoryName(filePath);
                // An image in the same folder as the drawing is stored with a relative path. For
                // example, drawing folder D with image D\logo.png becomes .\logo.png. Replace
                // rewrites every occurrence of the folder text.
                if (gwwCurDir == candidateDir)
                {
                    filePath = filePath.Replace(gwwCurDir, ".");
                }
                using (RasterImageDef newRasterDef = new RasterImageDef
                {
                    SourceFileName = filePath
                })
                {
                    // The entry is written first to obtain its handle. The definition is then
                    // loaded and registered with the transaction so that the commit persists it.
                    long result = dictionary.UpdateEntry(fileName, newRasterDef);
                    newRasterDef.Load();
                    transaction.AddNewlyCreatedDBObject(newRasterDef, false);
                    return result;
                }
            }
            return null;
        }

        public long? AttachXref(string filePath, string name = "")
        {
            // Without an explicit name, the block name defaults to the file name without
            // extension, for example "site" for "site.dwg".
            if (string.IsNullOrEmpty(name))
            {
                name = Path.GetFileNameWithoutExtension(filePath);
            }

            ObjectId xrefId = _database.AttachXref(filePath, name);

            // Returns null when the native attach yields an invalid id.
            if (xrefId.IsValid)
            {
                return xrefId.Handle.Value;
            }

            return null;
        }

        /// <summary>
        /// Converts XREF in the current database into a dependent symbol defined in the drawing. 
        /// The current namespace is used to attach the old and new symbols.
        /// </summary>
        public void BindXref(long xrefHandle)
        {
            // The handle is turned into a single-element id collection for the native bind call.
            var targetIds = new ObjectIdCollection(new ObjectId[] { (ObjectId)ConvertToObjectId(xrefHandle) });

            if (targetIds.Count > 0)
            {
                // The true flag requests insert-style binding rather than bind-style binding.
                _database.BindXrefs(targetIds, true);
            }
        }

        public void BindXref(string xrefFilePath)
        {
            // Containt otherwise all XrefBindIds
            var targetIds = new ObjectIdCollection();

            // Get object id of the BlockTableRecord of the XRef
            // Get current XrefGraph, but without reloading from file system
            using (XrefGraph xrefGraph = _database.GetHostDwgXrefGraph(false))
            {
                // Iterate through the XrefGraph to search for the xref with our name
                for (int i = 0; i < xrefGraph.NumNodes; i++)
                {
                    // Get current node
                    XrefGraphNode xrefGraphNode = xrefGraph.GetXrefNode(i);

                    // Nodes match only when their drawing file name equals this file name exactly,
                    // ignoring folders. Only resolved nodes count, and the search stops at the
                    // first match.
                    var fileName = Path.GetFileName(xrefFilePath);

                    if (xrefGraphNode.XrefStatus == XrefStatus.Resolved &&
                        Path.GetFileName(xrefGraphNode.Database.Filename).Equals(fileName))
                    {
                        targetIds.Add(xrefGraphNode.BlockTableRecordId);
                        break;
                    }
                }
            }

            if (targetIds.Count > 0)
            {
                _database.BindXrefs(targetIds, true);
            }

            // In sommige gevallen: xref-tekening kan niet worden gelinkt: het originele DWG-bestand blijft achter in de out-folder. Oorzaak?
            if (File.Exists(xrefFilePath))
            {
                // The file at xrefFilePath is deleted whenever it exists, whether or not a
                // matching xref was found and bound.
                File.Delete(xrefFilePath);
            }
        }

        /// <summary>
        /// Adds or replaces the dictionary entry named after the style. SetAt replaces any existing
        /// entry with that name. The unwrapped native style is registered with the transaction, and
        /// its handle is returned.
        /// </summary>
        public long CreateUpdateTableStyle(ITransaction transaction, ITableStyle tableStyle)
        {
            using (DBDictionary styleDict = transaction.GetNativeObjectByHandle<DBDictionary>(_database.TableStyleDictionaryId.Handle.Value, DBObjectOpenMode.ForWrite))
            {
                ObjectId styleId = styleDict.SetAt(tableStyle.Name, ((IDBObject)tableStyle).Unwrap<TableStyle>(transaction));
                transaction.AddNewlyCreatedDBObject<TableStyle>(((IDBObject)tableStyle).Unwrap<TableStyle>(transaction), false);

                return styleId.Handle.Value; ;
            }
        }

        public void EraseBlock(ITransaction transaction, string name, bool isExternal)
        {
            // doe het voor een all-round karakter

            name = name.ToUpper();
            var blockTable = transaction.GetObjectByHandle<IBlockTable>(BlockTableHandle, DBObjectOpenMode.ForRead);
            // The name is upper-cased before lookup. Only an existing block whose id resolves to a
            // non-null ObjectId is erased, together with its references.
            if (blockTable.Has(name))
            {
                var id = (ObjectId)ConvertToObjectId(blockTable.GetHandle(name));
                if (id != ObjectId.Null)
                {
                    EraseBlockReference(transaction, id);
                }
            }
        }

        public long GetImageBlockHandle(ITransaction transaction, IModelItemGroup modelItemGroup, double columnWidth, double rowHeight, double scaleFactor)
        {
            // The block table is opened for write because the helper adds the image block to it.
            // The wrapper is disposed when the call returns.
            using (var blockTable = transaction.GetObjectByHandle<IBlockTable>(BlockTableHandle, DBObjectOpenMode.ForWrite))
            {
                return BlockImageHelper.CreateImageBlock(transaction, blockTable, modelItemGroup, columnWidth, rowHeight, scaleFactor);
            }
        }

        public void ReloadExternalReferences(long referenceHandle)
        {
            // Reloads exactly one external reference, identified by its block record handle.
            var ids = new ObjectIdCollection(new ObjectId[] { (ObjectId)ConvertToObjectId(referenceHandle) });
            _database.ReloadXrefs(ids);
        }

        /// <summary>
        /// Returns a boxed ObjectId, so callers cast the result. With createIfNotFound false, an
        /// unknown handle is not created, and a disposed database yields ObjectId.Null.
        /// </summary>
        public object ConvertToObjectId(long handleValue)
        {
            if (!_database.IsDisposed)
            {
                Handle h = new Handle(handleValue);
                return _database.GetObjectId(false, h, 0);
            }

            return ObjectId.Null;
        }

        /// <summary>
        /// Inserts the whole block database as a definition called blockName and returns its
        /// handle. The file path is only checked for existence.
        /// </summary>
        public long? CreateBlockDefinition(ITransaction transaction, IDatabase blockDatabase, string blockFilePath, string blockName)
        {
            // prepare symbol (load)
            if (File.Exists(blockFilePath))
            {
                try
                {
                    // blockDatabase must be a DatabaseWrapper. Any other implementation throws
                    // inside this try and ends in the logged null result. The true flag keeps the
                    // source database intact.
                    ObjectId objId = _database.Insert(blockName, ((DatabaseWrapper)blockDatabase)._database, true);
                    return objId.Handle.Value;
                }
                catch (Exception e)
                {
                    // Failures are logged and fall through to the null return.
                    Logger.LogException(e, $"An exception occurred while inserting block with name {blockName}: " + "{0}");
                }
            }
            else
            {
                Logger.LogAction(Desktop.Common.Enumerations.LogLevel.LogError, $"Symbol file {blockFilePath} could not be found");
            }

            return null;
        }

        public void SetCurrentLayer(ITransaction transaction, string layerName, IEntityColor color, string lineType, double lineWeight)
        {
            try
            {
                // Layer names are sanitised so that characters invalid in file paths are replaced
                // and commas become underscores, for example "Walls,North" becomes "Walls_North".
                layerName = FileHelper.ReplaceInvalidFilePathChars(layerName).Replace(',', '_');
                var layerId = CreateUpdateLayer(transaction, layerName, color, lineType, lineWeight);

                // The layer is created or updated first, so that the handle exists before it
                // becomes the current layer.
                _database.Clayer = (ObjectId)ConvertToObjectId(layerId);
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"An unexpected exception occurred while trying to set current layer to {layerName}: " + "{0}");
            }
        }

        public long CreateUpdateLayer(ITransaction transaction, string layerName, IEntityColor color, string lineType, double lineWeight)
        {
            // The layer is updated in place when its name exists and created otherwise. Either
            // way, its handle is returned.
            var layerTable = transaction.GetObjectByHandle<ILayerTable>(_database.LayerTableId.Handle.Value, DBObjectOpenMode.ForRead);
            // The linetype is loaded from support files when missing. It can remain null when no
            // file defines it, and null is passed on to the layer methods.
            var lineTypeHandle = LoadLineType(transaction, lineType);

            long layerId;
            if (layerTable.Has(layerName))
            {
                layerId = layerTable.GetHandle(layerName);
                // Line weight is given in millimetres and passed in hundredths, truncated to an
                // int. For example, 0.25 becomes 25.
                layerTable.UpdateLayer(transaction, this, layerId, color, lineTypeHandle, (int)(100.0 * lineWeight));
            }
            else
            {
                layerId = layerTable.CreateLayer(transaction, this, layerName, color, lineTypeHandle, (int)(100.0 * lineWeight));
            }

            return layerId;
        }

        /// <summary>
        /// Returns true when the linetype exists, after one attempt to load it from the support
        /// folder's .lin files.
        /// </summary>
        public bool ValidateLineType(ITransaction transaction, string lineType)
        {
            var lineTypeTable = transaction.GetObjectByHandle<ISymbolTable>(_database.LinetypeTableId.Handle.Value, DBObjectOpenMode.ForRead);
            if (!lineTypeTable.Has(lineType))
            {
                LoadLineTypeFromFile(lineType);
            }

            return lineTypeTable.Has(lineType);
        }

        /// <summary>
        /// Same lookup as ValidateLineType, but returns the linetype handle, or null when the table
        /// cannot be opened or the type stays unknown.
        /// </summary>
        public long? LoadLineType(ITransaction transaction, string lineType)
        {
            var lineTypeTable = transaction.GetObjectByHandle<ISymbolTable>(_database.LinetypeTableId.Handle.Value, DBObjectOpenMode.ForRead);
            long? returnvalue = null;

            if (lineTypeTable != null)
            {
                if (!lineTypeTable.Has(lineType))
                {
                    LoadLineTypeFromFile(lineType);
                }

                if (lineTypeTable.Has(lineType))
                {
                    returnvalue = lineTypeTable.GetHandle(lineType);
                }
            }
            return returnvalue;
        }

        public async Task SetDimensionStyle(IDimensionStyle dimensionStyle)
        {
            // Everything that needs its own committed transaction runs before the dimension style
            // transaction starts. That includes the text style record and the arrow block lookup,
            // which may load the block through DIMBLK.
            var scale = dimensionStyle.Scale;
            var textHeight = dimensionStyle.TextHeight;
            var textStyle = await GetTextStyle(scale, textHeight, dimensionStyle.Italic, dimensionStyle.FontName, dimensionStyle.Annotative);
            var textStyleHandle = GetCreateTextStyleRecord(textStyle);
            // The dimension scale is the millimetre-to-drawing-units conversion factor multiplied
            // by the style's scale.
            var scaleFactor = UnitHelper.GetConversionFactor(Units.Millimeters, Units) * scale;
            // Annotative styles keep the service's scaled text size unchanged. Non-annotative
            // styles have it converted from millimetres into the drawing units.
            var textSizeWithUnits = dimensionStyle.Annotative ? textStyle.ScaledTextSize : textStyle.ScaledTextSize * UnitHelper.GetConversionFactor(Units.Millimeters, Units);
            var styleName = dimensionStyle.StyleName;
            DimStyleTableRecord tableRecord;
            var arrowBlockHandle = GetArrowBlockId(dimensionStyle.ArrowName);

            using (var tx = StartTransaction())
            {
                var table = tx.GetNativeObjectByHandle<DimStyleTable>(_database.DimStyleTableId.Handle.Value, DBObjectOpenMode.ForRead);

                if (!table.Has(styleName))
                {
                    // The table is opened read-only and upgraded only when a new record must be
                    // added.
                    table.UpgradeOpen();
                    // textStyleHandle.Value is always set here because GetCreateTextStyleRecord
                    // returns a handle on both its create and update paths.
                    tableRecord = CreateDimensionStyle(dimensionStyle, textStyleHandle.Value, arrowBlockHandle, scaleFactor, textSizeWithUnits);
                    table.Add(tableRecord);
                    tx.AddNewlyCreatedDBObject(tableRecord, false);
                }
                else
                {
                    tableRecord = tx.GetNativeObjectByHandle<DimStyleTableRecord>(table[styleName].Handle.Value, DBObjectOpenMode.ForWrite);
                    UpdateDimensionStyle(tableRecord, dimensionStyle, textStyleHandle.Value, arrowBlockHandle, scaleFactor, textSizeWithUnits);
                }

                // Makes the style current and copies its values into the database's dimension
                // variables, so new dimensions use them immediately.
                _database.Dimstyle = tableRecord.ObjectId;
                _database.SetDimstyleData(tableRecord);
                tx.Commit();
            }
        }

        public async Task SetMultileaderStyle(IMultileaderStyle multileaderStyle)
        {
            var scale = multileaderStyle.Scale;
            var textHeight = multileaderStyle.TextHeight;
            var textStyle = await GetTextStyle(scale, textHeight, multileaderStyle.Italic, multileaderStyle.FontName, multileaderStyle.Annotative);
            var textStyleHandle = GetCreateTextStyleRecord(textStyle);
            // Scale and text size are derived the same way as for dimension styles.
            var scaleFactor = UnitHelper.GetConversionFactor(Units.Millimeters, Units) * scale;
            var textSizeWithUnits = multileaderStyle.Annotative ? textStyle.ScaledTextSize : textStyle.ScaledTextSize * UnitHelper.GetConversionFactor(Units.Millimeters, Units);
            var styleName = multileaderStyle.StyleName;
            var arrowBlockHandle = GetArrowBlockId(multileaderStyle.ArrowName);

            using (var tx = StartTransaction())
            {
                var objectId = ObjectId.Null;
                MLeaderStyle tableRecord = null;
                // The multileader style dictionary is opened for write up front because an
                // existing style is edited in place.
                var table = tx.GetNativeObjectByHandle<DBDictionary>(_database.MLeaderStyleDictionaryId.Handle.Value, DBObjectOpenMode.ForWrite);
                if (table.Contains(styleName))
                {
                    objectId = table.GetAt(styleName);
                    tableRecord = tx.GetNativeObjectByHandle<MLeaderStyle>(objectId.Handle.Value, DBObjectOpenMode.ForWrite);
                    UpdateMultileaderStyle(tableRecord, multileaderStyle, textStyleHandle.Value, arrowBlockHandle, scaleFactor, textSizeWithUnits);
                }
                else
                {
                    tableRecord = CreateMultileaderStyle(multileaderStyle, textStyleHandle.Value, arrowBlockHandle, scaleFactor, textSizeWithUnits);
                }

                // The dictionary has not changed since the first check, so this branch runs
                // exactly when a new style was built above. Posting it adds the dictionary entry
                // and supplies the id that is made current.
                if (!table.Contains(styleName))
                {
                    objectId = tableRecord.PostMLeaderStyleToDb(_database, styleName);
                    tx.AddNewlyCreatedDBObject(tableRecord, true);
                }

                _database.MLeaderstyle = objectId;
                tx.Commit();
            }
        }

        public long GetModelSpaceHandle(ITransaction transaction)
        {
            // Resolved through SymbolUtilityServices from the database; the transaction is not
            // used.
            return SymbolUtilityServices.GetBlockModelSpaceId(_database).Handle.Value;
        }

        /// <summary>
        /// Registers an application name in the RegAppTable when it is absent. The table is
        /// upgraded to write only in that case.
        /// </summary>
        public void LoadRegAppTable(ITransaction transaction, string regAppName)
        {
            using (var table = transaction.GetNativeObjectByHandle<RegAppTable>(_database.RegAppTableId.Handle.Value, DBObjectOpenMode.ForRead))
            {
                if (!table.Has(regAppName))
                {
                    try
                    {
                        using (RegAppTableRecord tableRecord = new RegAppTableRecord { Name = regAppName })
                        {
                            table.UpgradeOpen();
                            table.Add(tableRecord);
                            transaction.AddNewlyCreatedDBObject(tableRecord, true);
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
        }
   
        /// <summary>
        /// Returns name itself when it is an absolute path to an existing file. Otherwise it
        /// searches the loaded xrefs for an existing file with the same file name, compared
        /// case-insensitively, and falls back to the unchanged input.
        /// </summary>
        public string ResolveXrefPath(string name)
        {
            var resolvedPath = name;
            if (Path.IsPathRooted(name) && File.Exists(name))
            {
                return resolvedPath;
            }

            // check if dwg is present in the xrefgraph of the current database
            name = Path.GetFileName(name);
            // The graph is rebuilt with xrefs resolved. Node 0 is the host drawing, so the loop
            // starts at node 1.
            XrefGraph xrefGraph = _database.GetHostDwgXrefGraph(true);
            if (xrefGraph != null)
            {
                for (var i = 1; i <= xrefGraph.NumNodes - 1; i++)
                {
                    XrefGraphNode node = xrefGraph.GetXrefNode(i);
                    if (node != null)
                    {
                        var fileName = node.Database.Filename;
                        if (File.Exists(fileName))
                        {
                            var nodeRefFileName = Path.GetFileName(fileName).ToLower();
                            if (nodeRefFileName == name.ToLower())
                            {
                                resolvedPath = fileName;
                                break;
                            }
                        }
                    }
                }
            }
            return resolvedPath;
        }

        public void SaveAs(string filePath)
        {
            _database.SaveAs(filePath, DwgVersion.Current);
        }

        /// <summary>
        /// The requested font is first mapped to an installed font or to one of the fallback font
        /// files. The resulting name passes through the same mapping again in
        /// GetCreateTextStyleRecord.
        /// </summary>
        public async Task<long?> LoadTextStyle(string fontName, int scale, string textHeight, bool italic, bool annotative, bool setAsCurrent = true)
        {
            string nlcsFontFileName = GetNlcsFontFileName(fontName);
            ITextStyle textStyle = await GetTextStyle(scale, textHeight, italic, nlcsFontFileName, annotative);
            return GetCreateTextStyleRecord(textStyle, setAsCurrent);
        }

        /// <summary>
        /// Creates the text style record when its name is absent and updates it otherwise, in a
        /// transaction committed here. Both paths return the record handle.
        /// </summary>
        public long? GetCreateTextStyleRecord(ITextStyle style, bool setAsCurrent = true)
        {
            long? textStyleHandle = null;
            // Non-annotative text sizes are converted from millimetres to the drawing units,
            // matching the dimension and multileader style methods.
            double textSizeWithUnits = style.Annotative ? style.ScaledTextSize : style.ScaledTextSize * UnitHelper.GetConversionFactor(Units.Millimeters, Units);
            string fontFileName = GetNlcsFontFileName(style.FontName);

            using (var transaction = StartTransaction())
            {
                var textStyleTable = transaction.GetNativeObjectByHandle<TextStyleTable>(_database.TextStyleTableId.Handle.Value, DBObjectOpenMode.ForRead);
                if (!textStyleTable.Has(style.StyleName))
                {
                    textStyleHandle = CreateNewTextStyle(transaction, textStyleTable, style, textSizeWithUnits, fontFileName);
                }
                else
                {
                    textStyleHandle = UpdateTextStyle(transaction, textStyleTable, style, textSizeWithUnits, fontFileName);
                }
                transaction.Commit();

                // TEXTSTYLE is written only when it differs, and only after the commit, so that
                // the style record already exists when it becomes current.
                if (setAsCurrent && CurrentTextStyle != style.StyleName)
                {
                    CurrentTextStyle = style.StyleName;
                }
            }

            return textStyleHandle;
        }

        /// <summary>
        /// Builds a new, not yet database-resident record. The caller adds it to the table and to
        /// the transaction.
        /// </summary>
        private DimStyleTableRecord CreateDimensionStyle(IDimensionStyle dimensionStyle, long textStyleHandle, long? arrowBlockHandle, double scaleFactor, double textHeight)
        {
            var tableRecord = new DimStyleTableRecord();
            UpdateDimensionStyle(tableRecord, dimensionStyle, textStyleHandle, arrowBlockHandle, scaleFactor, textHeight);
            return tableRecord;
        }

        private MLeaderStyle CreateMultileaderStyle(IMultileaderStyle multiLeaderStyle, long textStyleHandle, long? arrowBlockHandle, double scaleFactor, double textHeight)
        {
            var tableRecord = new MLeaderStyle();
            UpdateMultileaderStyle(tableRecord, multiLeaderStyle, textStyleHandle, arrowBlockHandle, scaleFactor, textHeight);
            return tableRecord;
        }

        /// <summary>
        /// Writes every field on both the create and update paths, so an updated style ends up
        /// identical to a newly created one.
        /// </summary>
        private void UpdateDimensionStyle(DimStyleTableRecord tableRecord, IDimensionStyle dimensionStyle, long textStyleHandle, long? arrowBlockHandle, double scale, double textSize)
        {
            // Without an arrow block the record gets ObjectId.Null for both dimension and leader
            // arrows.
            var arrowBlockId = arrowBlockHandle.HasValue ? (ObjectId)ConvertToObjectId(arrowBlockHandle.Value) : ObjectId.Null;

            var standardTextHeight = StyleHelper.GetTextHeight(dimensionStyle.StyleName);

            tableRecord.Name = dimensionStyle.StyleName;
            tableRecord.Annotative = AnnotativeStates.True;
            tableRecord.Dimadec = dimensionStyle.DecimalsAngle;
            tableRecord.Dimasz = dimensionStyle.ArrowSize;
            tableRecord.Dimatfit = 0;
            tableRecord.Dimblk = arrowBlockId;
            tableRecord.Dimcen = 0.0;
            tableRecord.Dimdec = dimensionStyle.DecimalsLinear;
            tableRecord.Dimdle = dimensionStyle.DimLineExtension;
            tableRecord.Dimdli = 5.0;
            tableRecord.Dimexe = 2.0;
            tableRecord.Dimexo = 1.0;
            tableRecord.Dimfxlen = dimensionStyle.FixedLenghtExtensionLines;
            tableRecord.DimfxlenOn = dimensionStyle.UseFixedLengthExtensionLines;
            tableRecord.Dimgap = 1.0;
            tableRecord.Dimjogang = 0.1;
            tableRecord.Dimldrblk = arrowBlockId;
            tableRecord.Dimscale = scale;
            tableRecord.Dimtad = 1;
            tableRecord.Dimtdec = 0;
            tableRecord.Dimtfill = 1;
            tableRecord.Dimtih = false;
            tableRecord.Dimtmove = 1;
            tableRecord.Dimtoh = false;
            // A zero text size falls back to the height that StyleHelper derives from the style
            // name.
            tableRecord.Dimtxt = textSize == 0.0 ? standardTextHeight : textSize;
            tableRecord.Dimtxsty = (ObjectId)ConvertToObjectId(textStyleHandle);
            // This final assignment decides the stored annotative state from the input style.
            tableRecord.Annotative = dimensionStyle.Annotative ? AnnotativeStates.True : AnnotativeStates.False;
        }

        /// <summary>
        /// Arrow size follows the arrow name: "Pijl" gives 2.5, "Bol" gives 1.0 and any other name
        /// gives 0.0. Names are compared with the enum names, ignoring case.
        /// </summary>
        private void UpdateMultileaderStyle(MLeaderStyle tableRecord, IMultileaderStyle multiLeaderStyle,
                                                  long textStyleHandle, long? arrowBlockHandle, double scale, double textSize)
        {
            ObjectId arrowBlockId = arrowBlockHandle.HasValue ? (ObjectId)ConvertToObjectId(arrowBlockHandle.Value) : ObjectId.Null;
            double standardTextHeight = StyleHelper.GetTextHeight(multiLeaderStyle.StyleName);
            tableRecord.Annotative = AnnotativeStates.True;
            tableRecord.ArrowSymbolId = arrowBlockId;

            if (multiLeaderStyle.ArrowName.Equals(NlcsMultileaderArrow.Pijl.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                tableRecord.ArrowSize = 2.5;
            }
            else if (multiLeaderStyle.ArrowName.Equals(NlcsMultileaderArrow.Bol.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                tableRecord.ArrowSize = 1.0;
            }
            else
            {
                tableRecord.ArrowSize = 0.0;
            }
            tableRecord.BreakSize = .125;
            tableRecord.DrawMLeaderOrderType = DrawMLeaderOrderType.DrawLeaderFirst;
            tableRecord.ContentType = ContentType.MTextContent;
            tableRecord.DoglegLength = 2.0 * scale;
            // The stored dogleg length ends as 2.5 when textSize is zero and as 2.0 × scale
            // otherwise.
            tableRecord.DoglegLength = textSize == 0.0 ? 2.5 : 2.0 * scale;
            tableRecord.EnableLanding = true;
            tableRecord.EnableDogleg = true;
            tableRecord.EnableFrameText = false;
            tableRecord.FirstSegmentAngleConstraint = AngleConstraint.Degrees060;
            tableRecord.LandingGap = 0.0;
            tableRecord.LeaderLineType = LeaderType.StraightLeader;
            tableRecord.MaxLeaderSegmentsPoints = 2;
            tableRecord.Scale = scale;
            tableRecord.Scale = 1.0;
            tableRecord.SetTextAttachmentType(TextAttachmentType.AttachmentBottomLine, LeaderDirectionType.LeftLeader);
            tableRecord.TextAlignAlwaysLeft = false;
            // A zero text size falls back to the StyleHelper height for the style name, as in the
            // dimension style.
            tableRecord.TextHeight = textSize == 0.0 ? standardTextHeight : textSize;
            tableRecord.TextStyleId = (ObjectId)ConvertToObjectId(textStyleHandle);
            tableRecord.Annotative = multiLeaderStyle.Annotative ? AnnotativeStates.True : AnnotativeStates.False;
        }

        private async Task<ITextStyle> GetTextStyle(int scale, string textHeightString, bool italic, string fontName, bool annotative)
        {
            // The current drawing Units are passed along, so the returned sizes depend on this
            // database's insertion units.
            return await NlcsService.GetTextStyle(Units, scale, textHeightString, italic, fontName, annotative);
        }

        private long CreateNewTextStyle(ITransaction transaction, TextStyleTable textStyleTable, ITextStyle style, double textSizeWithUnits, string fontFileName)
        {
            // The table arrives read-only from GetCreateTextStyleRecord and is upgraded only here,
            // where a record is added.
            textStyleTable.UpgradeOpen();

            var tableRecord = new TextStyleTableRecord()
            {
                Name = style.StyleName,
                PriorSize = 1.0,
                TextSize = textSizeWithUnits,
                XScale = 1.0,
                FileName = fontFileName,
                ObliquingAngle = style.ObliqueAngle,
                Annotative = style.Annotative ? AnnotativeStates.True : AnnotativeStates.False,
                BigFontFileName = string.Empty,
            };

            textStyleTable.Add(tableRecord);
            transaction.AddNewlyCreatedDBObject(tableRecord, false);

            return tableRecord.ObjectId.Handle.Value;
        }

        private long UpdateTextStyle(ITransaction transaction, TextStyleTable textStyleTable, ITextStyle style, double textSizeWithUnits, string fontFileName)
        {
            // Only size, annotative state and font files are rewritten. Obliquing angle, XScale
            // and prior size keep their stored values.
            var tableRecord = transaction.GetNativeObjectByHandle<TextStyleTableRecord>(textStyleTable[style.StyleName].Handle.Value, DBObjectOpenMode.ForWrite);
            tableRecord.TextSize = textSizeWithUnits;
            tableRecord.Annotative = style.Annotative ? AnnotativeStates.True : AnnotativeStates.False;
            tableRecord.FileName = fontFileName;
            tableRecord.BigFontFileName = string.Empty;

            return tableRecord.ObjectId.Handle.Value;
        }

        /// <summary>
        /// Picks the requested font when an installed family has its name without extension.
        /// Otherwise it picks "NLCS-ISO.ttf" when that family is installed, and "NLCS-ISO.shx" when
        /// neither is found. For example, "Arial.ttf" with Arial installed stays "Arial.ttf".
        /// </summary>
        private string GetNlcsFontFileName(string fontName)
        {
            string nlcsFontFileName = null;
            using (InstalledFontCollection installedFontCollection = new InstalledFontCollection())
            {
                string nlcsFont = "NLCS-ISO.ttf";
                var nlcsFontTtfInstalled = installedFontCollection.Families.Where(f => f.Name == Path.GetFileNameWithoutExtension(nlcsFont)).FirstOrDefault();
                var specifiedFontInstalled = installedFontCollection.Families.Where(f => f.Name == Path.GetFileNameWithoutExtension(fontName)).FirstOrDefault();
                nlcsFontFileName = specifiedFontInstalled != null ? fontName : nlcsFontTtfInstalled != null ? nlcsFont : "NLCS-ISO.shx";
            }

            return nlcsFontFileName;
        }

        private IDBDictionary GetImageDictionary(ITransaction transaction)
        {
            // The named image dictionary is created on first use, so later lookups and UpdateEntry
            // always have a dictionary to work with.
            ObjectId imageDictionaryId = RasterImageDef.GetImageDictionary(_database);
            if (imageDictionaryId.IsNull)
            {
                imageDictionaryId = RasterImageDef.CreateImageDictionary(_database);
            }

            return transaction.GetObjectByHandle<IDBDictionary>(
                imageDictionaryId.Handle.Value, DBObjectOpenMode.ForRead);
        }

        private void EraseBlockReference(ITransaction transaction, ObjectId blockId)
        {
            var record = transaction.GetNativeObjectByHandle<BlockTableRecord>(blockId.Handle.Value, DBObjectOpenMode.ForRead);
            // Collects the direct references to the block, forcing validity so that references
            // still needing resolution are included.
            ObjectIdCollection objectIdCollection = record.GetBlockReferenceIds(true, true);

            if (objectIdCollection != null)
            {
                // The loop walks a copied list because it removes ids from the collection it came
                // from.
                foreach (ObjectId id in objectIdCollection.Cast<ObjectId>().ToList())
                {
                    var br = transaction.GetNativeObjectByHandle<BlockReference>(id.Handle.Value, DBObjectOpenMode.ForWrite);
                    br.Erase();
                    objectIdCollection.Remove(id);
                }
            }

            // With every reference erased and removed, the collection is empty, so the block
            // definition itself is erased last.
            if (objectIdCollection == null || objectIdCollection.Count == 0)
            {
                record.UpgradeOpen();
                record.Erase();
            }
        }

        /// <summary>
        /// Maps the arrow name to a block, setting DIMBLK so the matching block can be present.
        /// Returns its handle, or logs and returns null when the block table has no record of that
        /// name.
        /// </summary>
        private long? GetArrowBlockId(string multileaderArrowStyleName)
        {
            long? result = null;

            using (var transaction = StartTransaction())
            {
                var blockTable = transaction.GetObjectByHandle<IBlockTable>(_database.BlockTableId.Handle.Value, DBObjectOpenMode.ForRead);

                LoadArrowBlock(multileaderArrowStyleName, out string arrowBlockName);

                if (blockTable.Has(arrowBlockName))
                {
                    result = blockTable.GetHandle(arrowBlockName);
                }
                else
                {
                    Logger.LogAction(Desktop.Common.Enumerations.LogLevel.LogError, $"Multileader Arrow style of name {multileaderArrowStyleName} is not present in the database.");
                }

                transaction.Commit();
            }

            return result;
        }

        private void LoadArrowBlock(string arrowStyleName, out string internalName)
        {
            // Names other than "schrap", "bol" and "openbol" keep ".". That returns DIMBLK to its
            // default arrow, which has no block called ".", so GetArrowBlockId then logs and
            // returns null.
            internalName = ".";
            switch (arrowStyleName.ToLower())
            {
                case "schrap":
                    internalName = "_Oblique";
                    break;
                case "bol":
                    internalName = "_Dot";
                    break;
                case "openbol":
                    internalName = "_DotBlank";
                    break;
            }
            // Setting DIMBLK is what can bring the named arrow block into the block table before
            // the caller looks it up.
            AcadApplication.SetSystemVariable("DIMBLK", internalName);
        }

        private void LoadLineTypeFromFile(string lineType)
        {
            // Tries every .lin file in the support folder in turn. A file that does not define the
            // linetype throws, and that exception is ignored.
            foreach (var filePath in Directory.EnumerateFiles(ApplicationFolders.SupportFolder).Where(x => Path.GetExtension(x).ToLower() == ".lin"))
            {
                try
                {
                    _database.LoadLineTypeFile(lineType, filePath);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer is suppressed because the wrapped database is
        /// released here.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // The wrapped database is handed to the helper only on explicit disposal, and
                    // the flag makes repeated calls do nothing.
                    DisposableHelper.DisposeAutoCADObjects(_database);
                }

                _disposedValue = true;
            }
        }
        #endregion

    }
}
