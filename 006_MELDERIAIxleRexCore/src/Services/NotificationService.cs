using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.SignalRInterface;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Services
{
    /// <summary>
    /// Relays the SignalR job events as a single JobChanged event and forwards cancel, download and
    /// remove calls to the geodata client.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly IGeoDataClient _pdokToolsClient;
        private readonly ISignalRClient _signalRClient;

        public delegate void OnJobChanged(JobChangedEventArgs args);
        public event OnJobChanged JobChanged;

        public NotificationService(
            IGeoDataClient pdokToolsClient,
            ISignalRClient signalRClient)
        {
            _pdokToolsClient = pdokToolsClient;
            _signalRClient = signalRClient;
            // Subscribed in the constructor and never removed, so the SignalR client keeps this
            // instance alive as long as it lives itself.
            _signalRClient.JobStarted += NotifyJobStarted;
            _signalRClient.JobCompleted += NotifyJobCompleted;
            _signalRClient.JobFailed += NotifyJobFailed;
            _signalRClient.ProgressUpdated += NotifyProgressUpdate;
        }

        public async Task<bool> Cancel(string jobId, string topic)
        {
            return await _pdokToolsClient.Cancel(jobId, topic);
        }

        public async Task<T> DownloadPdokResult<T>(string jobId, string topic)
        {
            // Pins API version "2.0" and passes true for the client's third parameter; the meaning
            // of that flag is defined by IGeoDataClient.
            return await _pdokToolsClient.GetJobResult<T>(jobId, topic, true, "2.0");
        }

        public async Task Remove(string jobId, string topic)
        {
            await _pdokToolsClient.Remove(jobId, topic);
        }

        /// <summary>
        /// Used for notification of started PDOK jobs.
        /// </summary>
        /// <param name="jobData">jobData from SignalR event</param>
        private void NotifyJobStarted(CloudJobData jobData)
        {
            JobChangedEventArgs args = new JobChangedEventArgs(jobData);
            NotifyJobChanged(args);
        }

        /// <summary>
        /// Used for notification of completed PDOK jobs.
        /// </summary>
        /// <param name="jobId">jobId from SignalR event</param>
        private void NotifyJobCompleted(string jobId)
        {
            JobChangedEventArgs args = new JobChangedEventArgs(jobId);
            NotifyJobChanged(args);
        }

        /// <summary>
        /// Used for notification of failed PDOK jobs.
        /// </summary>
        /// <param name="failure">failure from SignalR event</param>
        private void NotifyJobFailed(JobFailure failure)
        {
            // A failure is flattened to its job id and error message; any other data on JobFailure
            // is not forwarded.
            JobChangedEventArgs args = new JobChangedEventArgs(failure.JobId, failure.ErrorMessage);
            NotifyJobChanged(args);
        }

        /// <summary>
        /// Used for notification of progess update for PDOK jobs.
        /// </summary>
        /// <param name="progressMessage">progressMessage from SignalR event</param>
        private void NotifyProgressUpdate(ProgressMessage progressMessage)
        {
            JobChangedEventArgs args = new JobChangedEventArgs(progressMessage);
            NotifyJobChanged(args);
        }

        /// <summary>
        /// Raises the JobChanged event with the given args.
        /// </summary>
        /// <param name="args">The args<see cref="JobChangedEventArgs"/></param>
        private void NotifyJobChanged(JobChangedEventArgs args)
        {
            // Raised on whichever thread the SignalR client fires its events on, so UI subscribers
            // must marshal to their own thread. It is a no-op when nobody is subscribed.
            JobChanged?.Invoke(args);
        }
    }
}
