using MELDERIA.IxleRex.Data.Clients;
using MELDERIA.IxleRex.SignalRInterface;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Interfaces
{
    public interface ISignalRClient
    {
        string ConnectionId { get; }

        /// <summary>
        /// When attached the client will invoke this action when a job has failed
        /// </summary>
        event SignalRClient.OnFailure JobFailed;

        /// <summary>
        /// When attached the client will invoke this action when a job has completed
        /// </summary>
        event SignalRClient.OnCompletion JobCompleted;

        /// <summary>
        /// When attached the client will invoke this action when a job has started
        /// </summary>
        event SignalRClient.OnJobStarted JobStarted;

        /// <summary>
        /// When attached the client will invoke this action for each progress message from the
        /// server.
        /// </summary>
        event SignalRClient.OnProgressUpdate ProgressUpdated;

        /// <summary>
        /// Must be called before ConnectionId is read; failures are only logged.
        /// </summary>
        Task StartConnection();

        Task StopConnection();
    }
}
