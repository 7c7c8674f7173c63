using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Constants;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils;

/// <summary>
/// Gathers layouts, block references, layers, drawing objects and text, dimension and leader
/// styles, reading referenced drawings from disk to include their contents.
/// </summary>
public static class CollectObjectsHelper
{
    /// <summary>
    /// Must be set before any external drawing is read, because each opened external database is
    /// wrapped with this container.
    /// </summary>
    public static IServiceContainer ServiceContainer { get; set; }

    /// <summary>
    /// Returns only layouts whose block record holds entities, ordered by tab order; the sorted
    /// dictionary keys on TabOrder, so two layouts with the same tab order would throw on Add.
    /// </summary>
    public static IEnumerable<IDocumentLayout> CollectLayouts(ITransaction transaction, long layoutDictionaryHandle)
    {
        // Only collect layouts that are not empty.
        var layouts = new SortedDictionary<int, Layout>();
        var layoutDictionary = transaction.GetNativeObjectByHandle<DBDictionary>(layoutDictionaryHandle);
        foreach (var entry in layoutDictionary)
        {
            var layout = transaction.GetNativeObjectByHandle<Layout>(entry.Value.Handle.Value);
            var layoutTableRecord = transaction.GetNativeObjectByHandle<BlockTableRecord>(layout.BlockTableRecordId.Handle.Value);
            // A layout whose block record counts zero entities is skipped.
            if (layoutTableRecord.GetTotalCount() != 0)
            {
                layouts.Add(layout.TabOrder, layout);
            }
        }

        // wrap the native layouts
        return layouts.Values.Select(l => new DocumentLayoutWrapper(l));
    }

    /// <summary>
    /// Fills blockDictionary with one reference per definition name, upper-cased, so later
    /// references to an already added definition are skipped; resolved xrefs get their own nested
    /// references as children.
    /// </summary>
    public static void CollectBlockReferences(ITransaction transaction, IDatabase database, BlockTableRecord blockTableRecord, bool includeExternalReferences, ref Dictionary<string, IBlockReference> blockDictionary)
    {
        foreach (ObjectId objectId in blockTableRecord)
        {
            // Check if it is a block ref.
            if (transaction.GetObjectByHandle<IEntity>(objectId.Handle.Value) is not IBlockReference blockReference) continue;
            // References whose name starts with "*U" are skipped before any lookup of their
            // definition.
            if (blockReference.Name.StartsWith("*U")) continue;
            {
                // Try to get the referenced block definition.
                var referencedBlock = transaction.GetNativeObjectByHandle<BlockTableRecord>(blockReference.BlockTableRecordHandle);

                // Check if this type of block hasn't already been added
                if (blockDictionary.ContainsKey(referencedBlock.Name.ToUpper())) continue;

                // Add the block to the dictionary if it is valid.
                if (blockReference.Name.StartsWith("IXLEREX"))
                {
                    // Add internal blocks without checking for nested blocks.
                    blockDictionary.Add(blockReference.Name.ToUpper(), blockReference);
                }
                else if (includeExternalReferences && referencedBlock.IsFromExternalReference && referencedBlock.IsResolved)
                {
                    // Add external blocks if it is a valid xref, and check for any nested xrefs within.
                    var childBlocks = new Dictionary<string, IBlockReference>();
                    // Recurses into the external drawing with a fresh child dictionary, so nested
                    // names are deduplicated per external drawing rather than against the parent's
                    // dictionary.
                    CollectNestedItems((externalDatabase, externalTransaction) => CollectBlockReferences(externalTransaction, externalDatabase, referencedBlock, includeExternalReferences, ref childBlocks),
                        database,
                        referencedBlock.PathName);

                    // Children are attached before the parent is stored, so the parent entry
                    // already carries its nested references.
                    blockReference.Children = childBlocks.Values;
                    blockDictionary.Add(blockReference.Name.ToUpper(), blockReference);
                }
            }
        }
    }

    /// <summary>
    /// Only references whose definition comes from an external reference contribute; their layers
    /// are read from the external drawing and tagged with the reference name as source.
    /// </summary>
    public static IEnumerable<ILayerItem> CollectLayerItemsFromReferences(ITransaction transaction, IDatabase database, IEnumerable<IBlockReference> blockReferences, bool includeDefaultLayers)
    {
        var result = new List<ILayerItem>();
        foreach (var block in blockReferences)
        {
            // Retrieve the block definition of the reference
            try
            {
                // A lookup that fails throws; the catch below skips that reference and continues
                // with the next.
                var blockDefinition = transaction.GetNativeObjectByHandle<BlockTableRecord>(block.BlockTableRecordHandle);

                // Check if the source of the block is external
                if (!blockDefinition.IsFromExternalReference)
                {
                    continue;
                }

                // Collect the nested items as well.
                CollectNestedItems((externalDatabase, externalTransaction) =>
                {
                    // Collect the layer items from the block definition.
                    foreach (var layer in CollectLayerItems(externalDatabase, includeDefaultLayers, block.Name))
                    {
                        // Duplicates are skipped only when both name and source match, so the same
                        // layer from two references appears twice; layers added by the recursive
                        // call below are not checked against this.
                        if (!result.Any(l => l.Name == layer.Name && l.Source == layer.Source))
                        {
                            result.Add(layer);
                        }
                    }

                    // Check if the block has any children;
                    if (block.Children.Any())
                    {
                        // Recursively collect the layer items from the children.
                        result.AddRange(CollectLayerItemsFromReferences(externalTransaction, externalDatabase, block.Children, includeDefaultLayers));
                    }
                },
                    database,
                    blockDefinition.PathName);
            }
            catch (Exception)
            {
                // The wrapped IBlockReference might not be an actual block reference.
            }
        }

        return result;
    }

    /// <summary>
    /// Reads every layer of the database in its own transaction; layers from other drawings (named
    /// "source|layer") are kept only when their prefix equals sourceName, so with no sourceName all
    /// such layers are dropped.
    /// </summary>
    public static List<ILayerItem> CollectLayerItems(IDatabase database, bool includeDefaultLayers, string sourceName = null)
    {
        var result = new List<ILayerItem>();

        // start the transaction and Collect the layers.
        using var transaction = database.StartTransaction();
        var layerTable = transaction.GetNativeObjectByHandle<LayerTable>(database.LayerTableHandle);
        foreach (ObjectId objectId in (SymbolTable)layerTable)
        {
            var layer = transaction.GetNativeObjectByHandle<LayerTableRecord>(objectId.Handle.Value);

            // Check if source name is intersected.
            var isIntersected = false;

            // Check if the source name is the same as the one specified.
            if (layer.Name.Contains("|"))
            {
                // For "Walls|Beams" and sourceName "Walls" the layer is kept; with any other
                // prefix, or a null or empty sourceName, it is skipped.
                isIntersected = string.IsNullOrEmpty(sourceName) || layer.Name.Split('|').First() != sourceName;
            }

            // Check if layer isn't a system layer or if it is a system layer but the user wants them included.
            // - If specified the user does not want to include system layers in his scope.
            // - If specified the layer already exists in the list.
            isIntersected = isIntersected || (!includeDefaultLayers && SystemItems.SystemLayers.Contains(layer.Name.ToUpper())) || result.Any(i => i.Name.ToUpper() == layer.Name.ToUpper());

            // Check if overlapping
            if (isIntersected) continue;

            // The line type name is stripped of any "source|" prefix below so layers from
            // different drawings compare on the bare name.
            var layerType = transaction.GetNativeObjectByHandle<LinetypeTableRecord>(layer.LinetypeObjectId.Handle.Value).Name;
            if (layerType.Contains("|"))
            {
                layerType = layerType.Split('|').Last();
            }

            // Line weights are stored in hundredths of a millimetre; 25 becomes 0.25.
            var lineWeight = ((int)layer.LineWeight) / 100.0;

            // Add the layerItem to the result.
            result.Add(new LayerItem(layer.Name, layer.Color.ConvertToEntityColor(), layerType.ToUpper(), lineWeight, sourceName ?? string.Empty));
        }

        return result;
    }

    /// <summary>
    /// When a filter is given, references whose handle is not listed are skipped; external
    /// definitions are read from the external drawing's model space, internal ones from the
    /// definition itself.
    /// </summary>
    public static IEnumerable<IObjectItem> CollectObjectItemsFromReferences(ITransaction transaction, IDatabase database, IEnumerable<IBlockReference> blockReferences, bool includeExternalReferences, IEnumerable<long> filterObjectHandles = null)
    {
        var result = new List<IObjectItem>();
        foreach (var block in blockReferences)
        {
            // Check if the handle of the block reference was one we did not filter,
            // if filtered out it is most likely a text entity or it does not need a check.
            if (filterObjectHandles != null && !filterObjectHandles.Contains(block.Handle)) continue;

            // Retrieve the block definition of the reference
            try
            {
                var blockDefinition = transaction.GetNativeObjectByHandle<BlockTableRecord>(block.BlockTableRecordHandle);
                // Check if the block definition comes from an external reference.
                if (blockDefinition.IsFromExternalReference)
                {
                    // With external references excluded, xref blocks contribute nothing, not even
                    // their definition contents.
                    if (!includeExternalReferences) continue;

                    // Collect the nested items as well.
                    CollectNestedItems((externalDatabase, externalTransaction) =>
                        {
                            // Collect the object items from the model space of the external drawing.
                            var externalBlockTable = externalTransaction.GetNativeObjectByHandle<BlockTable>(externalDatabase.BlockTableHandle);
                            // Only model space of the external drawing is scanned; its layouts are
                            // ignored.
                            var externalBlockTableRecord = externalTransaction.GetNativeObjectByHandle<BlockTableRecord>(externalBlockTable[BlockTableRecord.ModelSpace].Handle.Value);
                            result.AddRange(CollectObjectItems(externalTransaction, externalBlockTableRecord, block.Name, true));

                            // Check if the block has any children;
                            if (block.Children.Any())
                            {
                                // Recursively collect the object items from the children.
                                result.AddRange(CollectObjectItemsFromReferences(externalTransaction, externalDatabase, block.Children, includeExternalReferences));
                            }
                        },
                        database,
                        blockDefinition.PathName);
                }
                else
                {
                    result.AddRange(CollectObjectItems(transaction, blockDefinition, block.Name, true));
                }
            }
            catch (Exception)
            {
                // The wrapped IBlockReference might not be an actual block reference.
            }
        }

        return result;
    }

    /// <summary>
    /// Turns each entity in the block record into an object item; with a filter, only listed
    /// handles are included.
    /// </summary>
    public static IEnumerable<IObjectItem> CollectObjectItems(ITransaction transaction, BlockTableRecord blockTableRecord, string sourceName, bool isExternalSource, IEnumerable<long> filterObjectHandles = null)
    {
        var result = new List<IObjectItem>();
        foreach (ObjectId objectId in blockTableRecord)
        {
            var handle = objectId.Handle.Value;
            if (filterObjectHandles != null && !filterObjectHandles.Contains(handle)) continue;

            // Gets the native entity.
            var entity = transaction.GetObjectByHandle<IEntity>(handle);

            // Add the item to the list
            result.Add(entity.CreateObjectItem(sourceName, isExternalSource));
        }

        return result;
    }

    public static IEnumerable<IStyleItem> CollectTextStyles(ITransaction transaction, long textStyleTableHandle, bool includeDefaultStyles)
    {
        var result = new List<IStyleItem>();

        // Retrieve the native textstyle table.
        var textStyleTable = transaction.GetNativeObjectByHandle<SymbolTable>(textStyleTableHandle);

        // enumerate through the textstyles
        foreach (ObjectId id in textStyleTable)
        {
            var textStyleRecord = id.GetObject(OpenMode.ForRead) as TextStyleTableRecord;
            var styleName = textStyleRecord.Name;

            // Check if the textstyle record is NOT default, or the user wants to include default styles.
            if (!((styleName != "Standard" || includeDefaultStyles) && !textStyleRecord.IsDependent && !string.IsNullOrEmpty(styleName))) continue;

            // Add the item
            result.Add(new StyleItem(GetFontName(textStyleRecord), styleName, NlcsStyleType.Text));
        }

        return result;
    }

    public static IEnumerable<IStyleItem> CollectDimensionStyles(ITransaction transaction, long dimStyleTableHandle, bool includeDefaultStyles)
    {
        var result = new List<IStyleItem>();

        // Retrieve the native dimension style table.
        var dimStyleTable = transaction.GetNativeObjectByHandle<SymbolTable>(dimStyleTableHandle);

        // enumerate through the dimension styles
        foreach (ObjectId id in dimStyleTable)
        {
            var dimStyleRecord = id.GetObject(OpenMode.ForRead) as DimStyleTableRecord;
            var styleName = dimStyleRecord.Name;

            // Check if the dimension record is NOT default, or the user wants to include default styles.
            if (!((styleName != "Standard" || includeDefaultStyles) && !dimStyleRecord.IsDependent && !string.IsNullOrEmpty(styleName))) continue;

            // Get the associated text style of the dimension style, which will be used to check the fonts.
            var textStyleRecord = transaction.GetNativeObjectByHandle<TextStyleTableRecord>(dimStyleRecord.Dimtxsty.Handle.Value);

            // Add to the result.
            result.Add(new StyleItem(GetFontName(textStyleRecord), styleName, NlcsStyleType.Dimension));
        }

        return result;
    }

    public static IEnumerable<IStyleItem> CollectMLeaderStyles(ITransaction transaction, long mLeaderStyleDictionaryHandle, bool includeDefaultStyles)
    {
        var result = new List<IStyleItem>();

        // Retrieve the native mleader style dictionary
        var mLeaderStyleDictionary = transaction.GetNativeObjectByHandle<DBDictionary>(mLeaderStyleDictionaryHandle);

        // enumerate through the mleader styles
        foreach (DBDictionaryEntry entry in mLeaderStyleDictionary)
        {
            var mLeaderStyle = entry.Value.GetObject(OpenMode.ForRead) as MLeaderStyle;
            var styleName = mLeaderStyle.Name;

            // Check if the mLeaderStyle record is NOT default, or the user wants to include default styles.
            if (!((styleName != "Standard" || includeDefaultStyles) && !string.IsNullOrEmpty(styleName))) continue;

            // Get the native textstyle record of the MLeaderStyle
            var textStyleRecord = transaction.GetNativeObjectByHandle<TextStyleTableRecord>(mLeaderStyle.TextStyleId.Handle.Value);

            // Add to the result.
            result.Add(new StyleItem(GetFontName(textStyleRecord), styleName, NlcsStyleType.MLeader));
        }

        return result;
    }

    /// <summary>
    /// Opens the external drawing read-only in a separate database, resolves its own xrefs, and
    /// runs the callback inside a transaction; any failure is logged and swallowed, so the caller
    /// simply gets fewer items.
    /// </summary>
    private static void CollectNestedItems(Action<IDatabase, ITransaction> collectionMethod, IDatabase parentDatabase, string xrefPathName)
    {
        // The database is created without a default drawing so ReadDwgFile can fill it.
        using var externalDb = new Database(false, true);
        try
        {
            // Read the external file.
            var path = parentDatabase.ResolveXrefPath(xrefPathName);
            externalDb.ReadDwgFile(path, FileShare.Read, false, string.Empty);
            // Nested references must be resolved before the callback so their IsResolved flags and
            // definitions are usable during recursion.
            externalDb.ResolveXrefs(true, false);

            // Create a wrapper for the database.
            using var databaseWrapper = new DatabaseWrapper(externalDb, ServiceContainer);

            // Start a transaction on the database
            using var transaction = databaseWrapper.StartTransaction();
            collectionMethod(databaseWrapper, transaction);
        }
        catch (Exception ex)
        {
            // A missing file is recognised by the exception message and logged separately from
            // other errors.
            if (ex.Message == "eFileNotFound")
            {
                Logger.LogException(ex, "File " + xrefPathName + " could not be found: {0}");
            }
            else
            {
                Logger.LogException(ex, "An unexpected error occurred while collecting nested objects from " + xrefPathName + ": {0}");
            }
        }
    }


    /// <summary>
    /// The font file name takes precedence; the type face is used only when no file is set, as with
    /// TrueType fonts.
    /// </summary>
    private static string GetFontName(TextStyleTableRecord textStyle)
    {
        return string.IsNullOrEmpty(textStyle.FileName) ? textStyle.Font.TypeFace : textStyle.FileName;
    }
}
