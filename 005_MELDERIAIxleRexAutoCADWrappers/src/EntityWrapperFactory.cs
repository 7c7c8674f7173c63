/*
 * Creates AutoCAD drawing objects inside a caller-supplied transaction and returns them wrapped in
 * the program's interface types. It builds polylines, arcs, block references, hatches, MText
 * labels, lines, patch-surface meshes, tables and table styles. Most creators take coordinates in
 * meters and convert them to the document's units, while CreateLine keeps them in drawing units.
 * The static CreateEntityWrapper maps an existing DBObject to the most specific wrapper class. It
 * relies on a service container stored by the constructor, so a factory instance must exist before
 * it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.AutoCADWrappers.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Utils;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Surface = Autodesk.AutoCAD.DatabaseServices.Surface;

namespace MELDERIA.IxleRex.AutoCADWrappers
{
    public class EntityWrapperFactory : IEntityFactory
    {
        private readonly IBlockHandler _blockHandler;
        /// <summary>
        /// Static and overwritten by every constructor call, so CreateEntityWrapper uses the
        /// container of the most recently built factory; it is null until one is constructed.
        /// </summary>
        private static IServiceContainer _serviceContainer;

        public EntityWrapperFactory(IBlockHandler blockHandler, IServiceContainer serviceContainer)
        {
            _blockHandler = blockHandler;
            _serviceContainer = serviceContainer;
        }

        /// <summary>
        /// Type tests run from specific to general. Polyline and Leader are checked before the
        /// generic CurveWrapper, and BlockTable and LayerTable before SymbolTableWrapper. Anything
        /// unmatched falls back to EntityWrapper or DBObjectWrapper. MText and DBText both map to
        /// TextWrapper. dbObject must be non-null because its Database is read first.
        /// </summary>
        public static IDBObject CreateEntityWrapper(DBObject dbObject)
        {
            // Built on every call, but only the block reference, block table and layer record
            // wrappers receive it.
            var databaseWrapper = new DatabaseWrapper(dbObject.Database, _serviceContainer);

            if (dbObject is Entity entity)
            {
                if (entity is Curve curve)
                {
                    if (curve is Polyline polyline)
                        return new PolylineWrapper(polyline);
                    if (curve is Leader leader)
                        return new LeaderWrapper(leader);

                    return new CurveWrapper(curve);
                }

                if (entity is BlockReference blockReference)
                    return new BlockReferenceWrapper(blockReference, databaseWrapper);

                if (entity is Hatch hatch)
                    return new HatchWrapper(hatch);

                if (entity is Dimension dimension)
                    return new DimensionWrapper(dimension);

                if (entity is MText mText)
                    return new TextWrapper(mText);

                if (entity is DBText dbText)
                    return new TextWrapper(dbText);

                if (entity is MLeader mLeader)
                    return new MLeaderWrapper(mLeader);

                return new EntityWrapper(entity);
            }

            if (dbObject is SymbolTable symbolTable)
            {
                if (dbObject is BlockTable blockTable)
                    return new BlockTableWrapper(blockTable, databaseWrapper);

                if (dbObject is LayerTable layerTable)
                    return new LayerTableWrapper(layerTable);

                return new SymbolTableWrapper(symbolTable);
            }

            if (dbObject is BlockTableRecord blockTableRecord)
                return new BlockTableRecordWrapper(blockTableRecord);

            if (dbObject is LayerTableRecord layerTableRecord)
                return new LayerTableRecordWrapper(layerTableRecord, databaseWrapper);

            if (dbObject is DBDictionary dbDictionary)
                return new DBDictionaryWrapper(dbDictionary);

            return new DBObjectWrapper(dbObject);
        }

        /// <summary>
        /// The coordinates sequence is enumerated several times (vertices, Z test, count, first and
        /// last), so it should be a stable collection. Elevation, metadata, overrides and closing
        /// are applied to the new polyline before it is registered with the transaction.
        /// </summary>
        public IPolyline CreatePolyline(IDocument document, ITransaction transaction,
            IEnumerable<ICoordinate> coordinates, IElementMetaData metaData, IEntityColor overrideColor = null,
            double? overrideLineWeight = null, string overrideLineType = null, IHyperLink hyperlink = null)
        {
            var polyline = new Polyline();
            polyline.SetDatabaseDefaults();

            var units = document.Units;

            foreach (var coordinate in coordinates)
            {
                var convertedPoint = coordinate.ConvertToLocalUnits2d(units, Units.Meters);
                // Inserting at index 0 prepends each vertex, so input A, B, C ends up as vertices
                // C, B, A. Zero bulge and widths give straight, thin segments.
                polyline.AddVertexAt(0, convertedPoint, 0, 0, 0);
            }

            // Elevation is set only when all Z values are equal and nonzero. For example, Z {2, 2,
            // 2} gives an elevation of 2 m converted to document units. Z {0, 0} fails Any, and
            // {1, 2} has two distinct values, so both leave the default elevation. An empty input
            // also skips this.
            if (coordinates.Any(p => p.Z != 0) && coordinates.Select(p => p.Z).Distinct().Count() == 1)
                polyline.Elevation = UnitHelper.ConvertUnits(Units.Meters, units, coordinates.First().Z);

            polyline.AddEntityMetaData(transaction, document.Database, metaData);
            ApplyOverrides(polyline, overrideColor, overrideLineWeight, overrideLineType);

            // The closing test uses the raw meter coordinates, so first and last points within
            // 0.001 (1 mm) in plan mark the polyline closed. Fewer than two coordinates never
            // close it.
            if (coordinates.Count() >= 2)
            {
                var first = coordinates.First();
                var last = coordinates.Last();
                if (GeometryHelper.GetDistance2D(first.X, first.Y, last.X, last.Y) < .001)
                {
                    polyline.Closed = true;
                }
            }

            if (hyperlink != null)
            {
                polyline.Hyperlinks.Add(new HyperLink { Description = hyperlink.Description, Name = hyperlink.Name });
            }

            transaction.AddNewlyCreatedDBObject(polyline, false);
            return new PolylineWrapper(polyline, document.Editor);
        }

        /// <summary>
        /// Expects at least three coordinates: start, a point on the arc, and end. With fewer, or
        /// with collinear points, the construction throws. The exception is logged and the method
        /// returns null.
        /// </summary>
        public IPolyline CreateArc(IDocument document, ITransaction transaction, IEnumerable<ICoordinate> coordinates,
            IEntityColor overrideColor = null, double? overrideLineWeight = null, string overrideLineType = null)
        {
            var polyline = new Polyline();
            polyline.SetDatabaseDefaults();

            var units = document.Units;
            var points = coordinates.Select(c => c.ConvertToLocalUnits3d(document.Units, Units.Meters)).ToArray();

            try
            {
                // The middle point fixes which way round the circle the arc runs between the first
                // and third points.
                using var circularArc = new CircularArc3d(points[0], points[1], points[2]);
                var oldPlane = new Plane(circularArc.Center, circularArc.Normal);
                // CircularArc3d measures its angles from its ReferenceVector. Adding the vector's
                // angle on a plane through the same center and normal re-expresses the start and
                // end angles against that plane's X axis for the Arc below.
                var angle = circularArc.ReferenceVector.AngleOnPlane(oldPlane);

                // This Arc is only used to compute the bulge. It is disposed and never added to
                // the database.
                using var anArc = new Arc(circularArc.Center, circularArc.Normal, circularArc.Radius,
                    circularArc.StartAngle + angle, circularArc.EndAngle + angle);

                var plane = new Plane(Point3d.Origin, Vector3d.ZAxis);
                // Projecting onto the world XY plane drops the Z values, because the lightweight
                // polyline is planar.
                var startPoint = points[0].Convert2d(plane);
                var lastPoint = points[2].Convert2d(plane);
                var bulge = ComputeBulge(anArc);

                polyline.AddVertexAt(0, startPoint, 0, 0, 0);
                // After this second prepend the vertex order is [end, start], and the bulge sits
                // on the end vertex. ComputeBulge's sign flip accounts for this.
                polyline.AddVertexAt(0, lastPoint, bulge, 0, 0);

                // The polyline is built in plain XY, then transformed by the current UCS matrix
                // into world coordinates.
                polyline.TransformBy(document.Editor.UserCoordinateSystem.ConvertToMatrix3d());

                ApplyOverrides(polyline, overrideColor, overrideLineWeight, overrideLineType);

                transaction.AddNewlyCreatedDBObject(polyline, false);
                return new PolylineWrapper(polyline, document.Editor);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "An unexpected error occurred while creating arc: {0}");
            }

            return null;
        }

        /// <summary>
        /// The reference is placed at (0, 0, 0) with default scale and rotation. It is appended to
        /// the current space, whose record is opened for write first.
        /// </summary>
        public IBlockReference CreateBlock(IDocument document, ITransaction transaction, long blockRecordHandle)
        {
            var model = transaction.GetObjectByHandle<IBlockTableRecord>(document.Database.CurrentSpaceHandle,
                DBObjectOpenMode.ForWrite);

            var blockReference = new BlockReference(new Point3d(),
                (ObjectId)document.Database.ConvertToObjectId(blockRecordHandle));

            model.AppendEntity(blockReference);
            transaction.AddNewlyCreatedDBObject(blockReference, false);

            return new BlockReferenceWrapper(blockReference, document.Database, document.Editor);
        }

        /// <summary>
        /// The layer is set only for a non-empty name and the color only for a non-null value;
        /// otherwise the hatch keeps its defaults. Any exception is rethrown unchanged.
        /// </summary>
        public IHatch CreateHatch(ITransaction transaction, IDatabase database, IEditor editor,
            IEnumerable<long> outerProfile, string layer, IEntityColor fillColor, int fillTransparency,
            string hatchPattern, bool isPatternPredefined, IElementMetaData metaData = null,
            IEnumerable<long> innerProfile = null)
        {
            try
            {
                var autocadHatch = new Hatch();
                if (!string.IsNullOrEmpty(layer))
                    autocadHatch.Layer = layer;

                if (fillColor != null)
                    autocadHatch.Color = fillColor.ConvertToAutoCADColor();

                transaction.AddNewlyCreatedDBObject(autocadHatch, false);

                autocadHatch.SetHatchPattern(
                    isPatternPredefined ? HatchPatternType.PreDefined : HatchPatternType.UserDefined, hatchPattern);

                autocadHatch.Associative = true;

                // Converts a 0–100 transparency percentage to an alpha byte using integer
                // arithmetic. For example, 30 gives 255 × 70 / 100 = 178, 0 gives 255 (opaque) and
                // 100 gives 0. Values outside 0–100, such as -1 (257) or 101 (-2), make
                // Convert.ToByte throw an OverflowException.
                var autocadtransparency =
                    Convert.ToByte(255 * (100 - fillTransparency) / 100);
                autocadHatch.Transparency = new Transparency(autocadtransparency);

                // Reassigned in both branches; the initial empty collection is never used.
                var objectIdsOuterCollection = new ObjectIdCollection();
                ObjectIdCollection objectIdsInnerCollection = null;

                if (innerProfile == null)
                {
                    objectIdsOuterCollection = new ObjectIdCollection(
                        outerProfile.Select(l => (ObjectId)database.ConvertToObjectId(l)).ToArray());
                }
                else
                {
                    // The variable names are swapped here. objectIdsOuterCollection receives the
                    // innerProfile handles and objectIdsInnerCollection receives the outerProfile
                    // handles.
                    objectIdsOuterCollection = new ObjectIdCollection(
                        innerProfile.Select(l => (ObjectId)database.ConvertToObjectId(l)).ToArray());

                    objectIdsInnerCollection = new ObjectIdCollection(
                        outerProfile.Select(l => (ObjectId)database.ConvertToObjectId(l)).ToArray());
                }

                // Net effect: outerProfile always becomes the External loop, and innerProfile,
                // when given, is appended after it as a Default loop.
                if (objectIdsInnerCollection != null)
                {
                    autocadHatch.AppendLoop(HatchLoopTypes.External, objectIdsInnerCollection);
                    autocadHatch.AppendLoop(HatchLoopTypes.Default, objectIdsOuterCollection);
                }
                else
                {
                    autocadHatch.AppendLoop(HatchLoopTypes.External, objectIdsOuterCollection);
                }

                // Computes the fill from the loops appended above, so it must follow them.
                // Metadata is attached afterwards.
                autocadHatch.EvaluateHatch(true);

                autocadHatch.AddEntityMetaData(transaction, database, metaData);

                return new HatchWrapper(autocadHatch, editor);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the insertion point is converted from meters. Rotation and text height are applied
        /// as passed, with no unit conversion.
        /// </summary>
        public IEntity CreateLabel(IDocument document, ITransaction transaction, ICoordinate insertionPoint, string text,
            double rotation, double textHeight, bool isAnnotative)
        {
            var label = new MText();
            label.SetDatabaseDefaults();

            label.Contents = text;
            label.Location = insertionPoint.ConvertToLocalUnits3d(document.Units, Units.Meters);
            label.Rotation = rotation;
            label.TextHeight = textHeight;
            // MiddleCenter makes Location the centre of the text block, so the label is centred on
            // the insertion point.
            label.Attachment = AttachmentPoint.MiddleCenter;
            label.Annotative = isAnnotative ? AnnotativeStates.True : AnnotativeStates.False;
            
            transaction.AddNewlyCreatedDBObject(label, false);
            return new EntityWrapper(label, document.Editor);
        }

        public IBlockReference CreateSymbol(IDocument document, ITransaction transaction, string symbolFolder,
            string symbolFileName, double scale, IElementMetaData metaData = null, ICoordinate insertionPoint = null,
            double rotation = 0)
        {
            // Path.Combine returns symbolFileName on its own when it is a rooted path. Insertion,
            // scaling and metadata are all handled by the block handler.
            var symbolFile = Path.Combine(symbolFolder, symbolFileName);
            return _blockHandler.InsertBlock(transaction, document.Database, document.Editor, symbolFile, scale,
                metaData, insertionPoint, rotation);
        }

        /// <summary>
        /// Builds a temporary closed 3D polyline from the meter coordinates and spans a patch
        /// surface over it. The surface is faceted into a SubDMesh, which is registered and
        /// returned, and the temporary polyline is then erased. Any exception is logged, and null
        /// is returned if the mesh was not yet wrapped.
        /// </summary>
        public IEntity CreateBuildingSurface(ITransaction transaction, IDocument document,
            IEnumerable<ICoordinate> coordinates)
        {
            IEntity surfaceEntity = null;

            try
            {
                using var tempPolyline = new Polyline3d();
                tempPolyline.SetDatabaseDefaults();

                transaction.AddNewlyCreatedDBObject(tempPolyline, false);

                var units = document.Units;

                foreach (var coordinate in coordinates)
                {
                    using var vertex = new PolylineVertex3d(coordinate.ConvertToLocalUnits3d(units, Units.Meters));
                    tempPolyline.AppendVertex(vertex);
                }

                // Any input of two or more points is closed, so the patch boundary returns to its
                // first vertex.
                if (coordinates.Count() >= 2)
                {
                    tempPolyline.Closed = true;
                }

                // The boundary path is the single edge formed by the temporary polyline, with an
                // empty constraint collection.
                using (var surface = Surface.CreatePatchSurface(new PathRef(new[] { new EdgeRef(tempPolyline) }),
                    new ObjectIdCollection(), 1, 0))
                {
                    surface.UIsoLineDensity = 0;
                    surface.VIsoLineDensity = 0;

                    // Extracts vertex and face arrays from the surface. The surface itself is
                    // disposed at the end of this block and never added to the database.
                    var subDMeshData = SubDMesh.GetObjectMesh(surface, new MeshFaceterData
                    {
                        FaceterMeshType = 0,
                        FaceterMaxEdgeLength = 0
                    });

                    var subDMesh = new SubDMesh();
                    // Subdivision level 0 keeps the mesh at the faceted shape without smoothing.
                    subDMesh.SetSubDMesh(subDMeshData.VertexArray, subDMeshData.FaceArray, 0);

                    surfaceEntity = new EntityWrapper(subDMesh);
                    transaction.AddNewlyCreatedDBObject(subDMesh, false);
                }

                tempPolyline.Erase();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "An unexpected error occurred while trying to create surface: {0}");
            }

            return surfaceEntity;
        }

        /// <summary>
        /// Cell margins scale linearly with styleScaleFactor; a factor of 2 gives a horizontal
        /// margin of 1.6 and a vertical margin of 0.2. Three text styles based on "ISO" are loaded
        /// one after another, one per row type. All three cell-style wrappers are bound to the same
        /// TableStyle.
        /// </summary>
        public async Task<ITableStyle> CreateTableStyle(ITransaction transaction, IDatabase database, string name, int scale,
            double styleScaleFactor, IEntityColor titleColor, IEntityColor headerColor, IEntityColor dataColor,
            string titleTextHeight, string headerTextHeight, string dataTextHeight)
        {
            var autoCadTableStyle = new TableStyle
            {
                HorizontalCellMargin = 0.8 * styleScaleFactor,
                VerticalCellMargin = 0.1 * styleScaleFactor
            };

            var selectedFont = IxleRexSettings.LoadedSettings.NlcsSettings.LastSelected_DimensionOptions_Font;

            var textStyleTitleHandle = await database.LoadTextStyle("ISO", scale, titleTextHeight);
            var textStyleHeaderHandle = await database.LoadTextStyle("ISO", scale, headerTextHeight);
            var textStyleDataHandle = await database.LoadTextStyle("ISO", scale, dataTextHeight);
            
            var titleCellStyle =
                new TableTextStyleWrapper(database, autoCadTableStyle, TableRowType.TitleRow)
                {
                    TextStyleHandle = textStyleTitleHandle.Value,
                    Color = titleColor
                };

            var headerCellStyle =
                new TableTextStyleWrapper(database, autoCadTableStyle, TableRowType.HeaderRow)
                {
                    TextStyleHandle = textStyleHeaderHandle.Value,
                    Color = headerColor
                };

            var dataCellStyle =
                new TableTextStyleWrapper(database, autoCadTableStyle, TableRowType.DataRow)
                {
                    TextStyleHandle = textStyleDataHandle.Value,
                    Color = dataColor
                };

            var tableStyleWrapper = new TableStyleWrapper(autoCadTableStyle, titleCellStyle, headerCellStyle,
                dataCellStyle, name);

            // The database stores the style, and the handle it returns is written back onto the
            // wrapper before the wrapper is returned.
            tableStyleWrapper.StyleHandle =  database.CreateUpdateTableStyle(transaction, tableStyleWrapper);

            return tableStyleWrapper;
        }

        /// <summary>
        /// Only registers an empty Table. Columns, row height, width and the optional row/column
        /// flip are handed to TableWrapper.
        /// </summary>
        public ITable<T> CreateTable<T>(IDatabase database, ITransaction transaction, IEnumerable<ITableColumn<T>> columns,
            double rowHeight, double tableWidth, bool flipColumnsAndRows = false)
        {
            var table = new Table();
            transaction.AddNewlyCreatedDBObject(table, false);
            return new TableWrapper<T>(table, database, columns, rowHeight, tableWidth, flipColumnsAndRows);
        }

        /// <summary>
        /// Both alignments default to MiddleCenter. The delegates are stored and called later per
        /// row to get each cell's text and optional color.
        /// </summary>
        public ITableColumn<T> CreateTableColumn<T>(string header, Func<T, object> getCellDisplayValue, double width,
            IEntityColor headerColor = null, Func<T, IEntityColor> getCellColor = null,
            TableCellAlignment headerAlignment = TableCellAlignment.MiddleCenter,
            TableCellAlignment contentAlignment = TableCellAlignment.MiddleCenter)
        {
            return new TableColumnWrapper<T>(
                new TableHeaderWrapper(header, headerAlignment, headerColor),
                getCellDisplayValue,
                width,
                getCellColor,
                contentAlignment);
        }

        public IEntity CreateLine(ITransaction transaction, IDatabase database, ICoordinate startPoint, ICoordinate endPoint,
            ILayerProperties layer, IElementMetaData metaData = null)
        {
            var line = new Line();

            // Making the layer current before SetDatabaseDefaults lets those defaults pick up the
            // layer and its properties.
            if (layer != null)
                database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);

            line.SetDatabaseDefaults();
            // Source and target units are both the database's, so these coordinates are taken as
            // already in drawing units, unlike the meter-based creators.
            line.StartPoint = startPoint.ConvertToLocalUnits3d(database.Units, database.Units);
            line.EndPoint = endPoint.ConvertToLocalUnits3d(database.Units, database.Units);

            transaction.AddNewlyCreatedDBObject(line, false);

            if (metaData != null)
                line.AddEntityMetaData(transaction, database, metaData);

            return new EntityWrapper(line);
        }

        public IBlockReference JoinIntoBlock(ITransaction transaction, IDatabase database,
            IEnumerable<long> entityHandles, ILayerProperties layer, ICoordinate origin,
            IElementMetaData elementMetaData = null)
        {
            // Select is deferred, so each entity is opened for write when the sequence is
            // enumerated. The other overload enumerates it twice: once in Any and once when
            // collecting ObjectIds.
            var entities = entityHandles.Select(x => transaction.GetObjectByHandle<IEntity>(x, DBObjectOpenMode.ForWrite));
            return JoinIntoBlock(transaction, database, entities, layer, origin, elementMetaData);
        }

        /// <summary>
        /// Returns null for a null or empty sequence. Otherwise it creates an anonymous block
        /// definition in the block table and moves the entities into it. It then registers a
        /// reference to the block at the block's origin.
        /// </summary>
        public IBlockReference JoinIntoBlock(ITransaction transaction, IDatabase database,
            IEnumerable<IEntity> entities, ILayerProperties layer, ICoordinate origin,
            IElementMetaData elementMetaData = null)
        {
            if (entities is not null && entities.Any())
            {
                //create blocktablerecord 
                using var block = new BlockTableRecord();

                //set blockname
                block.Name = "*U";

                // Because the reference below is placed at this same point, the translation is
                // zero and the moved entities appear exactly where they were.
                block.Origin = origin.ConvertToLocalUnits3d(database.Units, Units.Meters);

                //make entities owned
                var blockTable = transaction.GetNativeObjectByHandle<BlockTable>(database.BlockTableHandle, DBObjectOpenMode.ForWrite);
                // Adding the record to the block table gives it the ObjectId that the
                // BlockReference below needs.
                blockTable.Add(block);

                var objectIdCollection = new ObjectIdCollection(entities
                    .Select(x => ((DBObject)x.Unwrap<Entity>(transaction)).ObjectId).ToArray());
                transaction.AddNewlyCreatedDBObject(block, false);
                // The entities are re-owned by the new block record and leave their previous
                // owner.
                block.AssumeOwnershipOf(objectIdCollection);

                if (layer != null)
                    database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);

                //blockrefereence creation 
                var blockReference = new BlockReference(block.Origin, block.ObjectId);
                transaction.AddNewlyCreatedDBObject(blockReference, false);

                if (elementMetaData != null)
                    blockReference.AddEntityMetaData(transaction, database, elementMetaData);

                return new BlockReferenceWrapper(blockReference, database);
            }
            return null;
        }

        #region Unexposed methods

        /// <summary>
        /// Sweep is End minus Start, wrapped into [0, 2π) when negative; bulge is tan(sweep / 4).
        /// For example, a half circle gives tan(π/4) = 1 and a quarter circle about 0.414.
        /// Multiplying by -Normal.Z flips the sign for a +Z normal, giving -1 for the half circle.
        /// Start 3π/2 with end π/2 gives -π, which wraps to π.
        /// </summary>
        private static double ComputeBulge(Arc arc)
        {
            var angle = arc.EndAngle - arc.StartAngle;

            if (angle < 0)
                angle += 2 * Math.PI;

            var bulge = Math.Tan(angle / 4);
            return bulge * arc.Normal.Z * -1;
        }

        /// <summary>
        /// Overrides are applied in order: color, then lineweight, then linetype. An exception is
        /// logged and skips the remaining overrides, but the entity is still used.
        /// </summary>
        private static void ApplyOverrides(Entity entity, IEntityColor overrideColor, double? overrideLineWeight,
            string overrideLineType)
        {
            try
            {
                if (overrideColor != null)
                    entity.Color = overrideColor.ConvertToAutoCADColor();

                if (overrideLineWeight.HasValue)
                    entity.LineWeight = (LineWeight)(int)Math.Round(100 * overrideLineWeight.Value);

                if (overrideLineType != null)
                    entity.Linetype = overrideLineType;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Unexpected error occurred while trying to apply overrides: {0}");
            }
        }
        #endregion
    }
}
