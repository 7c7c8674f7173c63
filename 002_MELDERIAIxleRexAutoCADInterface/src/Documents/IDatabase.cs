using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    /// <summary>
    /// Represents content of @Doc
    /// </summary>
    public interface IDatabase : IDisposable
    {
        /// <summary>
        /// Raised after the database finishes saving.
        /// </summary>
        event Action SaveComplete;

        long CurrentSpaceHandle { get; }
        long BlockTableHandle { get; }
        long LayerTableHandle { get; }

        /// <summary>
        /// Drawing units. Length and area values read from this database use them.
        /// </summary>
        Units Units { get; }
        long LineTypeByLayerHandle { get; }

        /// <summary>
        /// Loads Raster Image for given file path
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="filePath"></param>
        long? AddImageFromFile(ITransaction transaction, string filePath);

        /// <summary>
        /// Attaches external reference for given file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="name"></param>
        long? AttachXref(string filePath, string name = "");

        /// <summary>
        /// Gets ObjectId for given handle
        /// </summary>
        /// <param name="handleValue"></param>
        object ConvertToObjectId(long handleValue);

        /// <summary>
        /// Creates attaches block and returns block record id
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="blockDatabase"></param>
        /// <param name="blockFilePath"></param>
        /// <param name="blockName"></param>
        long? CreateBlockDefinition(ITransaction transaction, IDatabase blockDatabase, string blockFilePath, string blockName);

        /// <summary>
        /// Erases entire block with the given name.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="name"></param>
        /// <param name="isExternal"></param>
        void EraseBlock(ITransaction transaction, string name, bool isExternal);

        /// <summary>
        /// Gets ModelSpace handle
        /// Creates anonymous layout if ModelSpace doesn't exists
        /// </summary>
        /// <param name="transaction"></param>
        long GetModelSpaceHandle(ITransaction transaction);

        /// <summary>
        /// Reloads external references
        /// </summary>
        /// <param name="referenceHandle"></param>
        void ReloadExternalReferences(long referenceHandle);

        /// <summary>
        /// Sets Layer as current
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="layerName"></param>
        /// <param name="color"></param>
        /// <param name="lineType"></param>
        /// <param name="lineWeight"></param>
        /// <remarks>The default lineWeight -0.03 becomes -3 (the default line weight) after the x100 in CreateUpdateLayer.</remarks>
        void SetCurrentLayer(ITransaction transaction, string layerName, IEntityColor color, string lineType = "Continuous", double lineWeight = -0.03);

        /// <summary>
        /// Sets DimensionStyleRecord as current
        /// </summary>
        /// <param name="dimensionStyle"></param>
        Task SetDimensionStyle(IDimensionStyle dimensionStyle);

        /// <summary>
        /// Sets Multileader as current
        /// </summary>
        /// <param name="multileader"></param>
        Task SetMultileaderStyle(IMultileaderStyle multileader);

        /// <summary>
        /// Starts transactions
        /// </summary>
        ITransaction StartTransaction();

        /// <summary>
        /// Returns whether the line type can be used in this database.
        /// </summary>
        bool ValidateLineType(ITransaction transaction, string lineType);

        /// <summary>
        /// Creates table style based on given parameters
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="tableStyle"></param>
        long CreateUpdateTableStyle(ITransaction transaction, ITableStyle tableStyle);
        /// <summary>
        /// Builds a block that pictures the group, sized to one table cell, and returns its handle.
        /// </summary>
        long GetImageBlockHandle(ITransaction transaction, IModelItemGroup modelItemGroup, double columnWidth, double rowHeight, double scaleFactor);

        /// <summary>
        /// Loads regApp table with given name
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="regAppName"></param>
        void LoadRegAppTable(ITransaction transaction, string regAppName);

        /// <summary>
        /// Returns the file path of the external reference with this name.
        /// </summary>
        string ResolveXrefPath(string name);

        /// <summary>
        /// Returns null when the line type cannot be loaded.
        /// </summary>
        long? LoadLineType(ITransaction transaction, string lineType);

        /// <summary>
        /// Binds the external reference into this drawing, so it stops depending on the source
        /// file.
        /// </summary>
        void BindXref(long xrefHandle);

        /// <summary>
        /// Creates the layer, or updates it when it already exists, and returns the layer handle.
        /// </summary>
        long CreateUpdateLayer(ITransaction transaction, string layerName, IEntityColor color, string lineType = "Continuous", double lineWeight = -0.03);

        /// <summary>
        /// Loads all available block references in current dwg merging external references
        /// based on filter. Anonymous excluded by default
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="includeLayouts"></param>
        /// <param name="includeAnonymous"></param>
        IEnumerable<IBlockTableRecord> LoadBlockReferences(ITransaction transaction, bool includeLayouts, bool includeAnonymous);

        /// <summary>
        /// Writes the named block definition out to a file of its own.
        /// </summary>
        void SaveBlockToFile(string filePath, string name);

        /// <summary>
        /// Saves drawing database to a dwg file
        /// </summary>
        /// <param name="filePath"></param>
        void SaveAs(string filePath);

        /// <summary>
        /// Gets handle from database for the given TextStyleRecord based on it's name.
        /// If a record doesn't exist one ill be created and it's id will be returned
        /// </summary>
        /// <param name="style"></param>
        /// <param name="setAsCurrent"></param>
        long? GetCreateTextStyleRecord(ITextStyle style, bool setAsCurrent = true);

        /// <summary>
        /// Loads given TextStyleRecord based on family name, font style and character set
        /// </summary>
        /// <param name="fontName"></param>
        /// <param name="scale"></param>
        /// <param name="textHeight"></param>
        /// <param name="italic"></param>
        /// <param name="annotative"></param>
        /// <param name="setAsCurrent"></param>
        Task<long?> LoadTextStyle(string fontName, int scale, string textHeight, bool italic = false, bool annotative = false, bool setAsCurrent = true);
    }
}
