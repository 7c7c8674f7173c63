/*
 * Turns a drawing model into entities in the active AutoCAD document, either directly or inside an
 * external-reference file that is then attached and inserted. CreateDrawing walks each group of
 * the model in one transaction and hands every item to DrawEntity, which dispatches on entity
 * type. Aggregates either recurse through their elements or become joined outline polylines with
 * an optional solid hatch, and other types go through AddEntity to the entity factory after their
 * layer is made current. Text styles are cached per handler, and a hatch flag set while drawing
 * decides whether hatches are sent to the back after insertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Core.Utils
{
    public class DrawHandler : IDrawHandler
    {
        private readonly IDocumentManager _documentManager;
        private readonly IEntityFactory _entityFactory;
        private readonly INlcsService _nlcsService;
        private readonly GeneralSettings _generalSettings;
        private readonly PdokSettings _pdokSettings;
        /// <summary>
        /// Set by DrawAggregate once a hatch is created; the external-reference methods read it
        /// after drawing to decide whether to send hatches to the back.
        /// </summary>
        private bool _containsHatches;
        /// <summary>
        /// Static, so once one symbol fails to load, symbols are skipped for every later drawing
        /// in this process, not just this handler.
        /// </summary>
        private static bool _symbolFilesMissing;

        /// <summary>
        /// Keyed by plot scale, text code and annotative flag, and kept for the handler's lifetime,
        /// so later drawings reuse styles; only non-null styles from _nlcsService are stored.
        /// </summary>
        private readonly IDictionary<Tuple<PlotScale, string, bool>, ITextStyle> _textStyles = new Dictionary<Tuple<PlotScale, string, bool>, ITextStyle>();

        public DrawHandler(IDocumentManager documentManager, IEntityFactory entityFactory, INlcsService nlcsService, GeneralSettings generalSettings, PdokSettings pdokSettings)
        {
            _documentManager = documentManager;
            _entityFactory = entityFactory;
            _nlcsService = nlcsService;
            _generalSettings = generalSettings;
            _pdokSettings = pdokSettings;
            _containsHatches = false;
        }

        /// <summary>
        /// Returns null without drawing when no document is active; the layer is made current
        /// inside the same transaction, before the polyline is created.
        /// </summary>
        public IPolyline CreatePolyline(IEnumerable<ICoordinate> coordinates, ILayerProperties layer)
        {
            var document = _documentManager.ActiveDocument;
            if (document == null) return null;

            var database = document.Database;
            using (var transaction = document.StartTransaction(true))
            {
                SetLayer(transaction, database, layer);

                var polygon = _entityFactory.CreatePolyline(document, transaction, coordinates);
                transaction.Commit();
                return polygon;
            }
        }

        /// <summary>
        /// Clears any earlier block with the file's base name (plan.dwg gives plan) and makes the
        /// reference layer current. It then draws the model while the external reference is open,
        /// attaches and inserts the file in the active document, and sends hatches back if any were
        /// drawn.
        /// </summary>
        public async Task CreateDrawingAsExternalReference(IDrawingModel model, string fileName, long? clippingBoundary, IProgressHelper progressHelper)
        {
            var blockName = Path.GetFileNameWithoutExtension(fileName);

            bool bindXrefs = _generalSettings.BindExternalReferences.Value;

            var document = _documentManager.ActiveDocument;
            using (var transaction = document.StartTransaction(true))
            {
                // Done in its own committed transaction so the old block is gone before the model
                // is drawn; the flag passed is the inverse of the bind setting.
                _documentManager.ActiveDocument.Database.EraseBlock(transaction, blockName, !bindXrefs);

                // Awaited while the transaction is open; the layer is only made current when the
                // service reports it was found.
                var layerInfo = await _nlcsService.FindLayerByName("X-XX-AL-REFERENTIE-G");
                if (layerInfo != null && layerInfo.HasBeenFound)
                {
                    SetLayer(transaction, document.Database, layerInfo.Layer);
                }

                transaction.Commit();
            }

            string absolutePath;
            // FilePath is captured inside the using block for use after the reference is disposed;
            // the model is drawn while the reference exists.
            using (var externalReference = new ExternalReference(_documentManager, fileName))
            {
                absolutePath = externalReference.FilePath;

                CreateDrawing(model, progressHelper);
            }

           XrefHelper.AttachAndInsert(_documentManager.ActiveDocument, _entityFactory, absolutePath, clippingBoundary, bindXrefs);

            if (_containsHatches)
            {
                SendHatchesToBack(document, absolutePath, bindXrefs);
            }
        }

        /// <summary>
        /// Same sequence as the overload taking a progress helper, except that the hatch flag is
        /// reset first and drawing goes through CreateDrawing(model), which applies the UCS angle
        /// instead of reporting progress.
        /// </summary>
        public async Task CreateDrawingAsExternalReference(IDrawingModel model, string fileName, long? clippingBoundary)
        {
            _containsHatches = false;

            var blockName = Path.GetFileNameWithoutExtension(fileName);

            var document = _documentManager.ActiveDocument;

            bool bindXref = _generalSettings.BindExternalReferences.Value;

            using (var transaction = document.StartTransaction(true))
            {
                _documentManager.ActiveDocument.Database.EraseBlock(transaction, blockName, !bindXref);
                var layerInfo = await _nlcsService.FindLayerByName("X-XX-AL-REFERENTIE-G");
                if (layerInfo != null && layerInfo.HasBeenFound)
                {
                    SetLayer(transaction, document.Database, layerInfo.Layer);
                }

                transaction.Commit();
            }

            string absolutePath;
            using (var externalReference = new ExternalReference(_documentManager, fileName))
            {
                absolutePath = externalReference.FilePath;

                CreateDrawing(model);
            }

            XrefHelper.AttachAndInsert(_documentManager.ActiveDocument, _entityFactory, absolutePath, clippingBoundary, bindXref);

            if (_containsHatches)
            {
                SendHatchesToBack(document, absolutePath, bindXref);
            }
        }


        /// <summary>
        /// Draws all groups in one transaction, using each group's key as the progress description.
        /// With ProgressHelper, an exception from an item is caught there and ends only that group,
        /// and a cancellation ends every remaining group at once; the transaction is committed
        /// either way.
        /// </summary>
        public void CreateDrawing(IDrawingModel model, IProgressHelper progressHelper)
        {
            using (var transaction = _documentManager.ActiveDocument.StartTransaction(true))
            {
                foreach (var pair in model.DrawingItemsPerGroup)
                {
                    progressHelper.ForEach(pair.Value, entity => DrawEntity(transaction, entity), pair.Key);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Every element of every entity gets the negated UCS rotation before the entity is drawn;
        /// AddEntity uses AngleRadians for labels and symbols.
        /// </summary>
        public void CreateDrawing(IDrawingModel model)
        {
            IEditor editor = _documentManager.ActiveDocument.Editor;
            // A null InsertToLocalUcs passes null, otherwise its negation is passed; the returned
            // rotation is negated, so a UCS at 0.5 rad gives -0.5.
            double angle = -editor.GetUcsRotation(_generalSettings.InsertToLocalUcs == null ? null : !_generalSettings.InsertToLocalUcs);
            using (var transaction = _documentManager.ActiveDocument.StartTransaction(true))
            {
                foreach (var pair in model.DrawingItemsPerGroup)
                {
                    foreach (var entity in pair.Value)
                    {
                        foreach (var element in entity.Elements)
                        {
                            element.AngleRadians = angle;
                        }
                        DrawEntity(transaction, entity);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns the handles of what was created: one for a polyline, arc or line string, and all
        /// collected handles for an aggregate. It returns an empty list for symbols, points and
        /// labels even when they are drawn, for failed creation and for any other type.
        /// </summary>
        public IEnumerable<long> DrawEntity(ITransaction transaction, IDrawableEntity drawableEntity)
        {
            var document = _documentManager.ActiveDocument;
            switch (drawableEntity.EntityType)
            {
                case DrawableEntityTypes.Aggregate:
                {
                    return DrawAggregate(transaction, document.Database, document.Editor, drawableEntity);
                }
                case DrawableEntityTypes.Polyline:
                case DrawableEntityTypes.Arc:
                case DrawableEntityTypes.LineString:
                {
                    var entity = AddEntity(transaction, document, drawableEntity);
                    if (entity != null)
                    {
                        return new List<long> { entity.Handle };
                    }

                    Logger.LogAction(LogLevel.LogWarning, $"Entity of type {drawableEntity.EntityType} could not be created.");
                    break;
                }
                case DrawableEntityTypes.Symbol:
                case DrawableEntityTypes.Point:
                case DrawableEntityTypes.Label:
                    {
                        // Points and labels are always attempted; symbols only while no symbol
                        // file has been found missing in this process.
                        if (!_symbolFilesMissing || drawableEntity.EntityType != DrawableEntityTypes.Symbol)
                        {
                            AddEntity(transaction, document, drawableEntity);
                        }

                        break;
                    }
            }

            return new List<long>();
        }

        /// <summary>
        /// With an outer profile, the aggregate becomes joined outline polylines plus inner ones,
        /// optionally filled with a solid hatch; without one, each element is drawn on its own.
        /// Errors in outline or hatch are logged and swallowed by the middle catch, so handles
        /// gathered so far are still returned; only errors from element drawing reach the outer
        /// rethrow.
        /// </summary>
        private IEnumerable<long> DrawAggregate(ITransaction transaction, IDatabase database, IEditor editor, IDrawableEntity drawableEntity)
        {
            var list = new List<long>();
            try
            {
                if (drawableEntity.OuterProfile != null)
                {
                    try
                    {
                        var outer = DrawLineCollection(transaction, drawableEntity.OuterProfile);
                        var inner = DrawLineCollection(transaction, drawableEntity.InnerProfile);
                        list.AddRange(outer);
                        // A null inner profile gives null from DrawLineCollection, so only the
                        // outer handles are added.
                        if (inner != null) list.AddRange(inner);
                        if (drawableEntity.FillPattern)
                        {
                            try
                            {
                                var layerName = SetEntityLayer(transaction, database, drawableEntity);
                                // The outer handles form the boundary and the inner handles go
                                // last; transparency comes from the PDOK setting, or the type's
                                // default when unset.
                                _entityFactory.CreateHatch(transaction, database, editor, outer, layerName, drawableEntity.FillColor, _pdokSettings.TesselationTransparency.GetValueOrDefault(), "SOLID", true, drawableEntity.MetaData, inner);
                                _containsHatches = true;
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e, $"An exception occurred while hatching aggregate entity {drawableEntity.AggregateName}: {{0}}");
                                throw;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, $"An exception occurred while drawing the outer profile of aggregate entity {drawableEntity.AggregateName}: {{0}}");
                    }
                }
                else
                {
                    foreach (var element in drawableEntity.Elements)
                    {
                        list.AddRange(DrawEntity(transaction, element));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"An exception occurred while drawing aggregate entity {drawableEntity.AggregateName}: {{0}}");
                throw;
            }

            return list;
        }

        /// <summary>
        /// Draws each entity and, when more than one handle results, joins them all into the first
        /// polyline and returns only that first handle. A single handle or none is returned as is,
        /// and a null input returns null. For example, segments with handles 10, 11 and 12 are
        /// joined into 10, and the result is [10].
        /// </summary>
        private IEnumerable<long> DrawLineCollection(ITransaction transaction, IEnumerable<IDrawableEntity> entities)
        {
            if (entities != null)
            { 
                var list = new List<long>();
                foreach (var entity in entities)
                {
                    var lines = DrawEntity(transaction, entity);
                    list.AddRange(lines);
                }
                if (list.Count > 1)
                {
                    JoinPolylines(transaction, list);
                    return list.Take(1);
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Makes the entity's layer current and asks the factory for the shape matching its type.
        /// Any exception is logged and yields null, as do an arc without exactly three coordinates
        /// and an unhandled type.
        /// </summary>
        private IEntity AddEntity(ITransaction transaction, IDocument document, IDrawableEntity entity)
        {
            try
            {
                switch (entity.EntityType)
                {
                    case DrawableEntityTypes.Arc:
                        // Three points define the arc; any other count is logged and nothing is
                        // drawn.
                        if (entity.Coordinates.Count() == 3)
                        {
                            SetEntityLayer(transaction, document.Database, entity);
                            return _entityFactory.CreateArc(document, transaction, entity.Coordinates, entity.OverrideColor, entity.OverrideLineWeight, entity.OverrideLineType);
                        }
                        else
                        {
                            Logger.LogAction(LogLevel.LogWarning, "Cannot create an arc because there was an invalid number of coordinates");
                        }
                        break;
                    case DrawableEntityTypes.Label:
                    case DrawableEntityTypes.Point:
                        var scale = _generalSettings.GetThePlotScale(document, transaction);
                        
                        // The async cached lookup runs on a thread-pool thread while this call
                        // blocks until it finishes.
                        var textStyle = Task.Run(() => GetTextStyle(document, scale, entity.TextCode, _generalSettings.UseAnnotativeScaling.GetValueOrDefault())).GetAwaiter().GetResult();

                        document.Database.GetCreateTextStyleRecord(textStyle, true);

                        // The scaled text size, multiplied by the style's scale when annotative
                        // scaling is on, then converted from millimetres to document units; e.g.
                        // size 2.5 with scale 100 gives 250 mm when annotative, 2.5 mm otherwise.
                        double labelTextHeight = (_generalSettings.UseAnnotativeScaling.GetValueOrDefault() ? textStyle.ScaledTextSize * textStyle.Scale : textStyle.ScaledTextSize) * UnitHelper.GetConversionFactor(Units.Millimeters, document.Units);
                        
                        SetEntityLayer(transaction, document.Database, entity);
                        // Only the first coordinate is used as the insertion point.
                        return _entityFactory.CreateLabel(document, transaction, entity.Coordinates.First(), entity.LabelText, entity.AngleRadians, labelTextHeight, textStyle.Annotative);
                    case DrawableEntityTypes.Polyline:
                        SetEntityLayer(transaction, document.Database, entity);
                        return _entityFactory.CreatePolyline(document, transaction, entity.Coordinates, entity.MetaData, entity.OverrideColor, entity.OverrideLineWeight, entity.OverrideLineType, entity.HyperLink);
                    case DrawableEntityTypes.LineString:
                        SetEntityLayer(transaction, document.Database, entity);
                        // A line string becomes one straight line from its first to its last
                        // coordinate; intermediate coordinates are not used.
                        return _entityFactory.CreateLine(transaction, document.Database, entity.Coordinates.First(), entity.Coordinates.Last(), entity.LayerProperties, entity.MetaData);
                    case DrawableEntityTypes.Symbol:
                        // For the symbol named "-" the layer is not made current, but the symbol
                        // is still created from that name.
                        if (entity.SymbolName != "-")
                        {
                            SetEntityLayer(transaction, document.Database, entity);
                        }

                        var conversionFactor = UnitHelper.GetConversionFactor(Units.Millimeters, document.Units);
                        // Only Scale is cast to int, and the result is then multiplied by the
                        // millimetre-to-document-units factor.
                        var scaling = (int) _generalSettings.Scale * conversionFactor;
                        // Only symbols whose last dash-separated part contains "SO" get this
                        // scale, and others are inserted at 1; e.g. "A-B-XSO" is scaled, "A-B-X"
                        // is not.
                        var isScalable = entity.SymbolName.Split('-').Last().Contains("SO");

                        var blockReference = _entityFactory.CreateSymbol(document, transaction, GetSymbolFolder(entity), entity.SymbolName + ".dwg", isScalable ? scaling : 1d, entity.MetaData, entity.Coordinates.First(), entity.AngleRadians);
                        if (blockReference is null)
                        {
                            // Any missing symbol disables all later symbol drawing for the
                            // process.
                            _symbolFilesMissing = blockReference is null; // Do not try again
                            Logger.LogAction(LogLevel.LogWarning, "Symbol files are missing, symbols will be skipped from drawing.");
                        }

                        return blockReference;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An unexpected exception occurred while drawing {entity.EntityType}: {{0}}");
            }

            return null;
        }

        /// <summary>
        /// Returns the name of the layer made current, or an empty string when the entity has no
        /// layer properties or setting the layer fails; failures are logged, not thrown, so the
        /// caller still creates the entity.
        /// </summary>
        private string SetEntityLayer(ITransaction transaction, IDatabase database, IDrawableEntity entity)
        {
            try
            {
                if (entity.LayerProperties != null)
                {
                    return SetLayer(transaction, database, entity.LayerProperties);
                }

                Logger.LogAction(LogLevel.LogWarning, $"Entity of type {entity.EntityType} does not have a set layer.");
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex,
                    $"An unexpected error occurred while setting layer for entity of type {entity.EntityType}: {{0}}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Passes name, color, line type and weight to SetCurrentLayer and returns the name, which
        /// DrawAggregate uses as the hatch layer.
        /// </summary>
        private string SetLayer(ITransaction transaction, IDatabase database, ILayerProperties layer)
        {
            string layerName = layer.LayerName;
            database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);
           
            return layerName;
        }

        /// <summary>
        /// Picks a subfolder of the NLCS symbols folder from the symbol name: the first
        /// dash-separated part if it has exactly three characters, otherwise the second part when
        /// there is one. For example, "ABC-X-1" gives ABC and "AB-XYZ-1" gives XYZ, while "ABCD"
        /// gives an empty string.
        /// </summary>
        private string GetSymbolFolder(IDrawableEntity entity)
        {
            if (!string.IsNullOrEmpty(entity.SymbolName))
            {
                var folder = string.Empty;
                var segments = entity.SymbolName.Split('-');
                if (segments.Length > 0)
                {
                    var firstElement = segments[0];
                    if (firstElement.Length == 3)
                    {
                        folder = firstElement;
                    }
                    else if (segments.Length > 1)
                    {
                        folder = segments[1];
                    }

                    if (!string.IsNullOrEmpty(folder))
                    {
                        return Path.Combine(ApplicationFolders.NlcsSymbolsFolder, folder);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens the first handle's polyline for write and joins the rest into it. It is closed
        /// when its first and last coordinates end up less than 1 unit apart in 2D: ends at (0,0)
        /// and (0.6,0.8) are 1.0 apart and stay open, while (0,0) and (0.3,0.4) are 0.5 apart and
        /// close.
        /// </summary>
        private void JoinPolylines(ITransaction transaction, IEnumerable<long> lineHandles)
        {
            if (lineHandles != null && lineHandles.Any())
            {
                using (var first = transaction.GetObjectByHandle<IPolyline>(lineHandles.First(), DBObjectOpenMode.ForWrite))
                {
                    var handles = lineHandles.Skip(1);
                    first.Join(transaction, handles);

                    if (GeometryHelper.GetDistance2D(first.Coordinates.First().X, first.Coordinates.First().Y, first.Coordinates.Last().X, first.Coordinates.Last().Y) < 1)
                    {
                        first.Closed = true;
                    }
                }
            }
        }

        /// <summary>
        /// When bound, hatches are reordered inside the inserted block named after the file.
        /// Otherwise the reference file is opened and sent three commands, and when it starts
        /// closing, the document passed in reloads that reference.
        /// </summary>
        private void SendHatchesToBack(IDocument document, string filePath, bool bindXrefs)
        {
            if (bindXrefs)
            {
                _documentManager.ActiveDocument.SendHatchesToBackInBlock(Path.GetFileNameWithoutExtension(filePath));
            }
            else
            {
                var extRefDoc = _documentManager.OpenFile(filePath, false);
                // Subscribed before the commands are sent so the refresh runs once the file begins
                // closing.
                extRefDoc.BeginDocumentClose += () =>
                {
                    document.RefreshExternalReferences(filePath);
                };
                extRefDoc.SendCommand(AutoCADCommands.BClose, Array.Empty<string>());
                extRefDoc.SendCommand(AutoCADCommands.Undo, Array.Empty<string>());
                extRefDoc.SendCommand(AutoCADCommands.All, Array.Empty<string>());
            }
        }

        /// <summary>
        /// Returns the cached style for this scale, text code and annotative flag, asking
        /// _nlcsService only on a miss, with the document's units, the scale as an int and fixed
        /// remaining arguments.
        /// </summary>
        private async Task<ITextStyle> GetTextStyle(IDocument document, PlotScale scale, string textCode, bool useAnnotative = false)
        {
            var key = new Tuple<PlotScale, string, bool>(scale, textCode, useAnnotative);
                
            if (!_textStyles.ContainsKey(key))
            {
                var textStyle = await _nlcsService.GetTextStyle(document.Database.Units, (int)scale, textCode, false, "ISO", useAnnotative);
               
                if (textStyle != null)
                {
                    _textStyles.Add(key, textStyle);
                }
            }

            return _textStyles[key];
        }
    }
}
