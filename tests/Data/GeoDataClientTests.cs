/*
 * Tests the geo-data client against a local HttpListener. The listener records each request's
 * path, Accept-Language and Authorization headers, and answers with whatever status and body the
 * test last assigned. The constructor picks a free port, starts the listener, runs the serving
 * loop in the background and points the server environment variable at it, so clients created
 * afterwards send there. Dispose clears the variable and closes the listener, which ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Data.Clients;
using MELDERIA.IxleRex.Data.DataModels;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Data;

// Tests that set IXLEREX_SERVER share this collection so they never run at the same time.
[Collection("IXLEREX_SERVER")]
public class GeoDataClientTests : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    /// <summary>
    /// Filled by the serving loop in arrival order, so index 0 is a test's first request.
    /// </summary>
    private readonly List<(string Path, string Language, string Authorization)> _requests = new();
    /// <summary>
    /// Read on every request, so changing it mid-test affects only later responses.
    /// </summary>
    private int _status = 200;
    private string _body = "";

    public GeoDataClientTests()
    {
        var port = FreePort();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(Serve);
        // Set only after the listener has started, so a client built from this address finds it
        // accepting.
        Environment.SetEnvironmentVariable("IXLEREX_SERVER", $"http://127.0.0.1:{port}");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("IXLEREX_SERVER", null);
        _listener.Close();
    }

    [Fact]
    public async Task Get_ThroughTheFactory_ReadsJsonFromTheConfiguredServerInTheClientLanguage()
    {
        var factory = new ClientFactory();
        var client = factory.GetCreateGeoDataClient(Language.EnglishUS());
        _body = "{\"X\":155000.5,\"Y\":463000,\"Z\":-2.25}";

        // The relative path nap/point arrives at the server as /api/nap/point, as the assertion
        // below checks.
        var coordinate = await client.Get<Coordinate>("nap/point");

        Assert.Equal(155000.5, coordinate.X);
        Assert.Equal(463000, coordinate.Y);
        Assert.Equal(-2.25, coordinate.Z);
        Assert.Equal(("/api/nap/point", "en-US"), (_requests[0].Path, _requests[0].Language));
        Assert.StartsWith("IxleRexToken ", _requests[0].Authorization);

        // Changing the language on the factory also changes the client it already handed out, so
        // the next request carries nl-NL.
        factory.UpdateClientLanguages(Language.NederlandsNL());
        _body = "state";
        Assert.Equal("state", await client.GetStringResult("Bgt/pdok-state"));
        Assert.Equal("nl-NL", _requests[1].Language);
    }

    [Fact]
    public async Task FailedStatus_GivesTheDefault()
    {
        var client = new ClientFactory().GetCreateGeoDataClient(Language.EnglishUS());
        // Even with a well-formed body, status 500 makes each call return its default: null for
        // the reads and the typed post, false for the plain post.
        _status = 500;
        _body = "{\"X\":1,\"Y\":2,\"Z\":3}";

        Assert.Null(await client.Get<Coordinate>("nap/point"));
        Assert.Null(await client.GetStringResult("Bgt/pdok-state"));
        Assert.False(await client.PostAsJson("bgt", new Coordinate(1, 2)));
        Assert.Null(await client.PostAsJson<Coordinate, Coordinate>("bgt", new Coordinate(1, 2)));
    }

    [Fact]
    public async Task BrokenBody_GivesTheDefault()
    {
        var client = new ClientFactory().GetCreateGeoDataClient(Language.EnglishUS());
        // Truncated JSON with status 200 shows that a parse failure also yields null instead of
        // throwing.
        _body = "{\"X\":1,\"Y\":";

        Assert.Null(await client.Get<Coordinate>("nap/point"));
        Assert.Null(await client.PostAsJson<Coordinate, Coordinate>("bgt", new Coordinate(1, 2)));
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener. Catching that exception is
            // how the loop ends.
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }

            _requests.Add((context.Request.Url.AbsolutePath, context.Request.Headers["Accept-Language"], context.Request.Headers["Authorization"]));
            var bytes = Encoding.UTF8.GetBytes(_body);
            context.Response.StatusCode = _status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the operating system assign an unused port. The port is read back
        // from LocalEndpoint before the probe stops.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
