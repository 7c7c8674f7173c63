/*
 * Checks a layer lock by name inside a transaction. The lock option is passed by ref, so a value
 * set during the check reaches the caller.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ILayerUtils
    {
        bool CheckLayerLock(ITransaction transaction, IDatabase database, IMessageHandler messageHandler, string layerName, ref RepairLockOptions lockOption);
    }
}
