/*
 * Creation of drawing content: arcs, polylines, lines, labels, hatches, building surfaces, block
 * references, symbols loaded from a folder, and tables with their columns and styles. Every method
 * except CreateTableColumn takes a caller-supplied transaction; CreateTableColumn only builds a
 * column description. Because CreateTable takes the finished columns, those columns are built
 * first, and CreateTableStyle produces a style asynchronously.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.AutoCADInterface
{
    public interface IEntityFactory
    {
        /// <summary>
        /// Returns an IPolyline rather than a separate arc type. The colour, line weight and line
        /// type overrides default to null and can be given individually by name.
        /// </summary>
        IPolyline CreateArc(IDocument document, ITransaction transaction, IEnumerable<ICoordinate> coordinates, IEntityColor overrideColor = null, double? overrideLineWeight = null, string overrideLineType = null);
        /// <summary>
        /// blockRecordHandle identifies the block table record that the new reference points to.
        /// </summary>
        IBlockReference CreateBlock(IDocument document, ITransaction transaction, long blockRecordHandle);
        /// <summary>
        /// Boundaries are passed as entity handles: outerProfile is required and innerProfile
        /// defaults to null. isPatternPredefined says how hatchPattern is to be read.
        /// </summary>
        IHatch CreateHatch(ITransaction transaction, IDatabase database, IEditor editor, IEnumerable<long> outerProfile, string layer, IEntityColor fillColor, int fillTransparency, string hatchPattern, bool isPatternPredefined, IElementMetaData metaData = null, IEnumerable<long> innerProfile = null);
        IEntity CreateLabel(IDocument document, ITransaction transaction, ICoordinate insertionPoint, string text, double rotation, double textHeight, bool isAnnotative);
        IEntity CreateLine(ITransaction transaction, IDatabase database, ICoordinate startPoint, ICoordinate endPoint, ILayerProperties layer, IElementMetaData metaData = null);
        IPolyline CreatePolyline(IDocument document, ITransaction transaction, IEnumerable<ICoordinate> coordinates, IElementMetaData metaData = null, IEntityColor overrideColor = null, double? overrideLineWeight = null, string overrideLineType = null, IHyperLink hyperlink = null);
        IEntity CreateBuildingSurface(ITransaction transaction, IDocument document, IEnumerable<ICoordinate> coordinates);
        /// <summary>
        /// Uses the same insertion parameters as IBlockHandler.InsertBlock, but the file is given
        /// as a folder plus a file name, and the document takes the place of the database and
        /// editor.
        /// </summary>
        IBlockReference CreateSymbol(IDocument document, ITransaction transaction, string symbolFolder, string symbolFileName, double scale, IElementMetaData metaData = null, ICoordinate insertionPoint = null, double rotation = 0);
        /// <summary>
        /// Generic over the row type T. flipColumnsAndRows defaults to false and matches
        /// ITable.FlipColumnsAndRows.
        /// </summary>
        ITable<T> CreateTable<T>(IDatabase database, ITransaction transaction, IEnumerable<ITableColumn<T>> columns, double rowHeight, double tableWidth, bool flipColumnsAndRows = false);
        /// <summary>
        /// getCellDisplayValue maps a row of type T to its cell content. getCellColor is optional,
        /// and both alignments default to MiddleLeft.
        /// </summary>
        ITableColumn<T> CreateTableColumn<T>(string header, System.Func<T, object> getCellDisplayValue, double width, IEntityColor headerColor = null, System.Func<T, IEntityColor> getCellColor = null, TableCellAlignment headerAlignment = TableCellAlignment.MiddleLeft, TableCellAlignment contentAlignment = TableCellAlignment.MiddleLeft);
        /// <summary>
        /// Asynchronous. Text heights are passed as strings, like textHeight in
        /// IDatabase.LoadTextStyle, alongside an integer scale and a double scaleFactor.
        /// </summary>
        Task<ITableStyle> CreateTableStyle(ITransaction transaction, IDatabase database, string name, int scale, double scaleFactor, IEntityColor titleColor, IEntityColor headerColor, IEntityColor dataColor, string titleTextHeight, string headerTextHeight, string dataTextHeight);
        /// <summary>
        /// Two overloads join content into a block: this one takes wrapped entities and the next
        /// takes handles. Both need a layer and an origin coordinate.
        /// </summary>
        IBlockReference JoinIntoBlock(ITransaction transaction, IDatabase database, IEnumerable<IEntity> entities, ILayerProperties layer, ICoordinate origin, IElementMetaData elementMetaData = null);
        IBlockReference JoinIntoBlock(ITransaction transaction, IDatabase database, IEnumerable<long> entityHandles, ILayerProperties layer, ICoordinate origin, IElementMetaData elementMetaData = null);
    }
}
