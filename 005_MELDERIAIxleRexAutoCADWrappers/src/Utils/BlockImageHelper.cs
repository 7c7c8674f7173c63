/*
 * Builds small anonymous AutoCAD blocks that act as legend images for model item groups: a line
 * sample, a hatched rectangle or a wrapped copy of an existing symbol block. CreateImageBlock
 * picks the builder from the group's type; each builder creates a new block record, registers it
 * through blockTable.Add inside the caller's transaction, then appends entities to it. Every
 * builder returns the value that blockTable.Add produced, so callers receive one kind of result
 * for every supported type, and -1 when nothing usable could be built.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using Hatch = Autodesk.AutoCAD.DatabaseServices.Hatch;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public static class BlockImageHelper
    {
        /// <summary>
        /// AutoCAD treats a "*U" block name as anonymous and gives each added record its own
        /// generated name, so repeated calls do not clash.
        /// </summary>
        private const string _undefinedBlockName = "*U";

        /// <summary>
        /// The returned value comes from blockTable.Add for the new image block; -1 marks an
        /// unsupported group type or a failed hatch.
        /// </summary>
        public static long CreateImageBlock(ITransaction transaction, IBlockTable blockTable, IModelItemGroup modelItemGroup,
            double columnWidth, double rowHeight, double scaleFactor)
        {
            switch (modelItemGroup.Type)
            {
                case ModelItemType.Polyline:
                    return CreateImageBlockPolyline(transaction, blockTable, modelItemGroup, columnWidth, rowHeight, scaleFactor);

                case ModelItemType.Symbol:
                    return GetBlockDefinitionSymbol(transaction, blockTable, modelItemGroup.InsertName, modelItemGroup.LayerName);

                case ModelItemType.Hatching:
                    // Hatch images take only the column width; their height is fixed at 3 inside
                    // the private builder, so rowHeight and scaleFactor are not used here.
                    return CreateImageBlockHatch(transaction, blockTable, modelItemGroup, columnWidth);

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Draws a closed width by height rectangle on layer "0" and fills it with a custom pattern
        /// at scale 1. If the pattern cannot be set, the error is logged and the hatch is still
        /// built and appended.
        /// </summary>
        public static long CreateImageBlockHatch(ITransaction transaction, IBlockTable blockTable, string patternName, double width, double height)
        {
            using (var blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord { Name = _undefinedBlockName, Units = Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters })
            {
                var newBlockTableRecord = new BlockTableRecordWrapper(blockTableRecord);

                // The record is added to the table before any entity is appended, and the returned
                // value is kept as this method's result.
                var insertPointImageBlock = blockTable.Add(transaction, newBlockTableRecord).Value;
                Autodesk.AutoCAD.DatabaseServices.ObjectId insertPointPolyline;
                using (var polyLine = new Polyline())
                {
                    polyLine.SetDatabaseDefaults();
                    // Each vertex is inserted at index 0, so the final order is reversed; for
                    // width 2 and height 1 it becomes (0,1), (2,1), (2,0), (0,0).
                    polyLine.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(width, 0), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(width, height), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(0, height), 0, 0, 0);
                    polyLine.Closed = true;
                    polyLine.Layer = "0";
                    // The ObjectId from AppendEntity is kept because the hatch boundary loop
                    // refers to the polyline by that id.
                    insertPointPolyline = blockTableRecord.AppendEntity(polyLine);
                }

                using (var hatch = new Hatch())
                {
                    hatch.SetDatabaseDefaults();

                    hatch.PatternScale = 1;
                    try
                    {
                        hatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.CustomDefined, patternName);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, "Hatch pattern could not be set: {ex}");
                    }
                    hatch.Associative = false;
                    hatch.Layer = "0";
                    // The loop reuses the rectangle as the hatch boundary; with Associative off,
                    // the hatch does not follow later edits to the polyline.
                    hatch.AppendLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Default, new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection(new[] { insertPointPolyline }));

                    // EvaluateHatch computes the fill from the loop just added, so it must come
                    // after AppendLoop.
                    hatch.EvaluateHatch(true);

                    blockTableRecord.AppendEntity(hatch);
                }

                return insertPointImageBlock;
            }
        }

        /// <summary>
        /// Draws a line sample one column wide and 0.1 high using the group's linetype, colour and
        /// layer.
        /// </summary>
        private static long CreateImageBlockPolyline(ITransaction transaction, IBlockTable blockTable, IModelItemGroup modelItemGroup, 
            double columnWidth, double rowHeight, double scaleFactor)
        {
            using (var blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord { Name = _undefinedBlockName, Units = Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters })
            {
                var newBlockTableRecord = new BlockTableRecordWrapper(blockTableRecord);

                var insertPointImageBlock = blockTable.Add(transaction, newBlockTableRecord).Value;

                using (var polyLine = new Polyline())
                {
                    polyLine.SetDatabaseDefaults();
                    polyLine.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(columnWidth, 0), 0, 0, 0);
                    // The polyline is not marked closed, so after the reversed insertion it draws
                    // only the top, right and bottom edges, running from (0,0.1) to (0,0).
                    polyLine.AddVertexAt(0, new Point2d(columnWidth, 0.1), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(0, 0.1), 0, 0, 0);
                    polyLine.Linetype = modelItemGroup.LineType;
                    polyLine.ColorIndex = modelItemGroup.ColorIndex;
                    polyLine.Layer = modelItemGroup.LayerName;
                    // Scaling the linetype by scaleFactor controls how large dashes and gaps
                    // appear in the sample.
                    polyLine.LinetypeScale = scaleFactor;

                    blockTableRecord.AppendEntity(polyLine);
                }
                
                return insertPointImageBlock;
            }
        }

        private static long CreateImageBlockHatch(ITransaction transaction, IBlockTable blockTable, IModelItemGroup modelItemGroup, double columnWidth)
        {
            using (var blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord { Name = _undefinedBlockName, Units = Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters })
            {
                var newBlockTableRecord = new BlockTableRecordWrapper(blockTableRecord);
                // Hatch samples always use this fixed height, whatever row height the caller has.
                const int height = 3;

                var insertPointImageBlock = blockTable.Add(transaction, newBlockTableRecord).Value;
                Autodesk.AutoCAD.DatabaseServices.ObjectId insertPointPolyline;

                using (var polyLine = new Polyline())
                {
                    polyLine.SetDatabaseDefaults();
                    polyLine.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(columnWidth, 0), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(columnWidth, height), 0, 0, 0);
                    polyLine.AddVertexAt(0, new Point2d(0, height), 0, 0, 0);
                    polyLine.Closed = true;
                    // This boundary sets no layer or linetype, so it keeps the values applied by
                    // SetDatabaseDefaults.
                    insertPointPolyline = blockTableRecord.AppendEntity(polyLine);
                }
                using (var hatch = new Hatch())
                {
                    hatch.SetDatabaseDefaults();

                    hatch.ColorIndex = modelItemGroup.ColorIndex;
                    var hatchPattern = modelItemGroup.HatchPattern;
                    hatch.PatternScale = hatchPattern.Scale;
                    hatch.PatternSpace = hatchPattern.Space;

                    var patternType = Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined;
                    // TryParse overwrites patternType whatever it returns. If the type string does
                    // not parse, no hatch is appended, and the returned block holds only the
                    // rectangle.
                    if (Enum.TryParse(hatchPattern.Type, out patternType))
                    {
                        try
                        {
                            hatch.SetHatchPattern(patternType, hatchPattern.Name);
                            // The angle is applied only to pattern types other than PreDefined, so
                            // predefined patterns keep their default angle.
                            if (patternType != Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined)
                            {
                                hatch.PatternAngle = hatchPattern.Angle;
                            }

                            hatch.Associative = false;
                            hatch.AppendLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Default, new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection(new[] { insertPointPolyline }));

                            hatch.EvaluateHatch(true);

                            blockTableRecord.AppendEntity(hatch);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex, "Hatch pattern with name " + hatchPattern.Name + " could not be found. Please check if this pattern is available on the current system. Error message: {0}.");
                            return -1;
                        }
                    }
                }

                return insertPointImageBlock;
            }
        }

        /// <summary>
        /// Wraps an existing block definition in a new anonymous block, so symbols are returned
        /// like the other image blocks. The symbol name is upper-cased before lookup; a null name
        /// throws at ToUpper.
        /// </summary>
        private static long GetBlockDefinitionSymbol(ITransaction transaction, IBlockTable blockTable, string symbolName, string layerName)
        {
            var handle = blockTable.GetHandle(symbolName.ToUpper());
            using (var blockDefinition = transaction.GetNativeObjectByHandle<Autodesk.AutoCAD.DatabaseServices.BlockTableRecord>(handle))
            {
                // A default Point3d places the reference at the origin of the new block, so the
                // symbol keeps its own base point.
                using (var blockReference = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(), blockDefinition.ObjectId))
                {

                    using (var blockTableRecord = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord { Name = _undefinedBlockName, Units = Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters })
                    {
                        var newBlockTableRecord = new BlockTableRecordWrapper(blockTableRecord);

                        var result = blockTable.Add(transaction, newBlockTableRecord);

                        // The reference takes the group's layer, while the definition it points to
                        // is left unchanged.
                        blockReference.Layer = layerName;
                        blockTableRecord.AppendEntity(blockReference);

                        return result.Value;
                    }
                }
            }
        }
    }
}
