/*
 * Abstracts a hub connection that can be started, stopped, given typed message handlers and asked
 * to invoke parameterless hub methods.
 */
using System;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.SignalR
{
    public interface ISignalRConnection
    {
        string ConnectionId { get; }
        Task<TResult> InvokeAsync<TResult>(string methodName);
        void On<T>(string methodName, Action<T> handler);
        Task Start();
        Task StopAsync();
    }
}
