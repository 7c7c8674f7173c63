/*
 * Relays server messages from an ISignalRConnection to .NET events. The constructor registers one
 * handler for each of NotifyJobStarted, NotifyProgress, NotifyFailure and NotifyCompletion, and
 * each handler raises the matching event with the received payload, doing nothing when no
 * subscriber is attached. A subscriber attached after a message arrives does not see that message.
 * ConnectionId reads straight through to the connection.
 */
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.SignalR;
using MELDERIA.IxleRex.SignalRInterface;
using System;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Clients
{
    public class SignalRClient : ISignalRClient
    {
        public delegate void OnFailure(JobFailure failure);

        public delegate void OnCompletion(string jobId);

        public delegate void OnJobStarted(CloudJobData jobData);

        public delegate void OnProgressUpdate(ProgressMessage progressMessage);

        public event OnFailure JobFailed;

        public event OnCompletion JobCompleted;

        public event OnProgressUpdate ProgressUpdated;

        public event OnJobStarted JobStarted;

        private readonly ISignalRConnection _connection;

        public string ConnectionId => _connection.ConnectionId;

        public SignalRClient(ISignalRConnection connection)
        {
            _connection = connection;

            _connection.On<CloudJobData>("NotifyJobStarted", j =>
            {
                JobStarted?.Invoke(j);
            });

            _connection.On<ProgressMessage>("NotifyProgress", m =>
            {
                ProgressUpdated?.Invoke(m);
            });

            _connection.On<JobFailure>("NotifyFailure", f =>
            {
                JobFailed?.Invoke(f);
            });

            _connection.On<string>("NotifyCompletion", (i) =>
            {
                JobCompleted?.Invoke(i);
            });
        }

        /// <summary>
        /// Exceptions from starting are logged and not rethrown, so a completed task does not show
        /// that the connection is up.
        /// </summary>
        public async Task StartConnection()
        {
            try
            {
                await _connection.Start();
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"An exception occured while starting Signal-R connection: {{0}}");
            }
        }

        /// <summary>
        /// Unlike StartConnection, exceptions from stopping reach the caller.
        /// </summary>
        public async Task StopConnection()
        {
            await _connection.StopAsync();
        }
    }
}
