/*
 * Checks that starting a SignalR connection against an unreachable hub throws and leaves no
 * connection id.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using MELDERIA.IxleRex.SignalR;
using Xunit;

namespace MELDERIA.IxleRex.Tests.SignalR;

public class SignalRConnectionTests
{
    [Fact]
    public async Task Start_WhenTheHubCannotBeReached_ThrowsToTheCaller()
    {
        // Port 0 lets the system pick a free port, and stopping the listener leaves that port
        // closed.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var connection = new SignalRConnection($"http://127.0.0.1:{port}/signalR/", new AuthenticationHeaderValue("Bearer", "token"));

        await Assert.ThrowsAnyAsync<Exception>(() => connection.Start());
        Assert.Null(connection.ConnectionId);
    }
}
