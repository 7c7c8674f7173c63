/*
 * Repairs layers and entities inside the caller's transaction, using items that carry validity
 * flags and fix values. RepairLayer sets the named layer's color, line type and line weight to the
 * item's fix values. RepairObject resets an entity's color, line type and line weight to ByLayer
 * once the layer-lock helper allows it. Failures are logged with the layer name or the item.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using System;
using LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public class RepairHandler : IRepairHandler
    {
        private readonly ILayerUtils _lockedLayerHelper;
        public RepairHandler(ILayerUtils lockedLayerHelper)
        {
            _lockedLayerHelper = lockedLayerHelper;
        }

        public void RepairLayer(ITransaction transaction, IDatabase database, ICheckedLayerItem layerItem, bool fixColor, bool fixLineType, bool fixLineWeight)
        {
            try
            {
                var layerId = ((SymbolTable)transaction.GetNativeObjectByHandle<LayerTable>(database.LayerTableHandle))[layerItem.LayerName];
                if (layerId != ObjectId.Null)
                {
                    var layer = transaction.GetNativeObjectByHandle<LayerTableRecord>(layerId.Handle.Value, DBObjectOpenMode.ForWrite, false);
                    // Each property changes only when the caller asks for it, the item marks it
                    // invalid and a fix value exists.
                    if (fixColor && !layerItem.IsValidColor && layerItem.FixColor != null)
                        layer.Color = layerItem.FixColor.ConvertToAutoCADColor();

                    if (fixLineType && !layerItem.IsValidLineType && !String.IsNullOrEmpty(layerItem.FixLineType))
                    {
                        // The line type is first loaded into the drawing by name, and a missing
                        // handle leaves the layer's line type unchanged.
                        var databaseHandle = database.LoadLineType(transaction, layerItem.FixLineType);
                        if (databaseHandle.HasValue)
                        {
                            layer.LinetypeObjectId = (ObjectId)database.ConvertToObjectId(databaseHandle.Value);
                        }
                    }

                    if (fixLineWeight && !layerItem.IsValidLineWeight)
                    {
                        // Multiplying by 100 gives AutoCAD's hundredths of a millimetre: 0.25
                        // becomes 25, which is LineWeight025.
                        var lineWeight = (LineWeight)(layerItem.FixLineWeight * 100);
                        layer.LineWeight = lineWeight;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Layer with name {layerItem.LayerName} could not be fixed: {{0}}.");
            }
        }

        public void RepairObject(ITransaction transaction, IDatabase database, IMessageHandler messageHandler, ICheckedObjectItem objectItem, bool fixColor, bool fixLineType, bool fixLineWeight, ref RepairLockOptions lockOption)
        {
            try
            {
                var entity = transaction.GetNativeObjectByHandle<Entity>(objectItem.Handle);
                // lockOption is passed by ref, so whatever CheckLayerLock stores in it reaches the
                // caller and the next call. An entity on a layer the helper rejects is left
                // untouched.
                if (entity != null && _lockedLayerHelper.CheckLayerLock(transaction, database, messageHandler, entity.Layer, ref lockOption))
                {
                    entity.UpgradeOpen();
                    if (fixColor)
                        entity.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256);

                    if (fixLineType)
                    {
                        entity.LinetypeId = (ObjectId)database.ConvertToObjectId(database.LineTypeByLayerHandle);
                    }

                    if (fixLineWeight)
                    {
                        entity.LineWeight = LineWeight.ByLayer;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Object of type {objectItem} could not be fixed: {{0}}.");
            }
        }
    }
}
