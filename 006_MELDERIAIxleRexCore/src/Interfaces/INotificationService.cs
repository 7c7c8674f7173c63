/*
 * Exposes a JobChanged event, typed with a delegate from NotificationService, alongside
 * asynchronous cancel, remove and typed download calls, each addressed by a job id plus topic.
 */
using MELDERIA.IxleRex.Core.Services;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface INotificationService
    {
        event NotificationService.OnJobChanged JobChanged;

        Task<bool> Cancel(string jobId, string topic);

        Task<T> DownloadPdokResult<T>(string jobId, string topic);

        Task Remove(string jobId, string topic);
    }
}
