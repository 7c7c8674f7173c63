/*
 * Repairs a checked layer or object inside a caller's transaction, with separate flags for colour,
 * line type and line weight. Object repair also takes a message handler and the same by-ref
 * RepairLockOptions type that ILayerUtils uses.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IRepairHandler
    {
        void RepairLayer(ITransaction transaction, IDatabase database, ICheckedLayerItem layerItem, bool fixColor, bool fixLineType, bool fixLineWeight);

        void RepairObject(ITransaction transaction, IDatabase database, IMessageHandler messageHandler, ICheckedObjectItem objectItem, bool fixColor, bool fixLineType, bool fixLineWeight, ref Enumerations.RepairLockOptions lockOption);
    }
}
