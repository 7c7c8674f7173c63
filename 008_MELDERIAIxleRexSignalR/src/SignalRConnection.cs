/*
 * Wraps a SignalR client HubConnection, built once in the constructor, that sends the given
 * authentication header as its Authorization header. Handlers registered through On attach to that
 * same connection. Start connects only when the connection is disconnected, and ConnectionId and
 * InvokeAsync need it to be started first.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.SignalR
{
    public class SignalRConnection: ISignalRConnection
    {
         private readonly HubConnection _hubConnection;

        public SignalRConnection(string endpoint, AuthenticationHeaderValue authenticationHeader)
        { 
            _hubConnection = new HubConnectionBuilder()
            .WithUrl(endpoint, options =>
            {
                // AuthenticationHeaderValue.ToString gives the scheme followed by the parameter,
                // such as "Bearer abc".
                options.Headers.Add("Authorization", authenticationHeader.ToString());
            }).Build();           
        }

        public string ConnectionId
        {
            get
            {
                return _hubConnection.ConnectionId;
            }
           
        }

        public async Task<TResult> InvokeAsync<TResult>(string methodName)
        {
            return await _hubConnection.InvokeAsync<TResult>(methodName);
        }

        public void On<T>(string methodName,   Action<T> handler)
        {
            _hubConnection.On<T>(methodName, handler);
        }

        public async Task Start()
        {
            try
            {
                
                // StartAsync throws if the connection is already connecting or connected, so this
                // check lets Start be called repeatedly.
                if(_hubConnection.State == HubConnectionState.Disconnected)
                {
                    await _hubConnection.StartAsync();
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task StopAsync()
        {
            await _hubConnection.StopAsync();
        }
    }
}
