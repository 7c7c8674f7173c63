/*
 * Declares methods returning geo data, Nlcs and SignalR client interfaces, the first two taking a
 * Language, plus UpdateClientLanguages.
 */
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.IxleRex.Data.Interfaces
{
    public interface IClientFactory
    {
        IGeoDataClient GetCreateGeoDataClient(Language language);
        
        INlcsClient GetCreateNlcsClient(Language language);

        ISignalRClient GetCreateSignalRClient();

        void UpdateClientLanguages(Language language);
    }
}
