/*
 * Decides whether work may go ahead on a named layer, unlocking the layer when the user allows it.
 * The lockOption reference carries the user's choice across calls, so once a choice other than
 * None is made, later calls reuse it without asking.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public class LayerUtils : ILayerUtils
    {
        /// <summary>
        /// Returns true when the layer is not found, is unlocked, or is unlocked here because the
        /// option is All. Any other option returns false and leaves the layer locked. The layer is
        /// opened for write so that it can be unlocked within the caller's transaction.
        /// </summary>
        public bool CheckLayerLock(ITransaction transaction, IDatabase database, IMessageHandler messageHandler, string layerName, ref RepairLockOptions lockOption)
        {
            var layerTable = transaction.GetNativeObjectByHandle<LayerTable>(database.LayerTableHandle, DBObjectOpenMode.ForRead);
            var layerId = layerTable[layerName];

            if (layerId != ObjectId.Null)
            {
                var layer = transaction.GetNativeObjectByHandle<LayerTableRecord>(layerId.Handle.Value, DBObjectOpenMode.ForWrite);
                if (layer.IsLocked)
                {
                    // Prompts only while no choice has been recorded; the chosen option is written
                    // back through the reference.
                    if (lockOption == RepairLockOptions.None)
                    {
                        var messageOptions = new List<IMessageOption>
                        {
                            new MessageOption(() => { }, RepairLockOptions.Cancel, false, true),
                            new MessageOption(() => { }, RepairLockOptions.Skip),
                            new MessageOption(() => { }, RepairLockOptions.All, true),
                        };

                        var choice = messageHandler.ShowMessage(messageOptions, "Checker_Repair_LockedLayer");
                        lockOption = (RepairLockOptions)choice.Option;
                    }

                    if (lockOption == RepairLockOptions.All)
                    {
                        layer.IsLocked = false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
