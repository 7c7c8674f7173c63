/*
 * Starts a separately built HTTP server process on a free loopback port and shares it across every
 * test class in the IXLEREX_SERVER collection through xUnit's collection fixture. Use starts the
 * process on its first call and then points IXLEREX_SERVER at its address. Start finds the
 * server's dll, picks a port, launches the process and polls one endpoint until the server
 * answers. Dispose kills the process and clears the variable, so a later Use starts a new server.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Support;

// Every test that sets IXLEREX_SERVER belongs to this collection, so they never run at the same time.
[CollectionDefinition("IXLEREX_SERVER")]
public class ServerCollection : ICollectionFixture<LocalServer>
{
}

/// <summary>
/// Runs the local back-end stand-in (stubs/GeoDataServer) on a free loopback port. It is started on first use of
/// <see cref="Use"/>, which also points IXLEREX_SERVER at it; Dispose stops it.
/// </summary>
public sealed class LocalServer : IDisposable
{
    /// <summary>
    /// Null until the first Use, and null again after Dispose, which is how Use knows to start a
    /// fresh server.
    /// </summary>
    private Process _process;
    private string _address;

    public string Use()
    {
        if (_process == null)
        {
            Start();
        }

        Environment.SetEnvironmentVariable("IXLEREX_SERVER", _address);
        return _address;
    }

    private void Start()
    {
        var dll = FindServer() ?? throw new FileNotFoundException("GeoDataServer.dll was not found next to the test build; build IxleRex.sln first.");
        // Binding to port 0 lets the OS pick a free port. The listener is stopped before launch so
        // that the server can bind the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _address = $"http://127.0.0.1:{port}";

        // Uses the dotnet host named by DOTNET_HOST_PATH when it is set, otherwise "dotnet" as
        // found on PATH.
        var dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
        var start = new ProcessStartInfo(string.IsNullOrEmpty(dotnet) ? "dotnet" : dotnet, $"\"{dll}\" --urls {_address}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Path.GetDirectoryName(dll)
        };
        _process = Process.Start(start);
        // Both streams are redirected and read asynchronously with empty handlers, so the output
        // is drained and the process doesn't stall on a full pipe.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        // The 2-second per-request timeout keeps one hung probe from using up the 30-second
        // deadline.
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
        {
            if (_process.HasExited)
            {
                throw new InvalidOperationException($"GeoDataServer stopped at start with exit code {_process.ExitCode}.");
            }

            try
            {
                // Any failure, whether an exception or a non-success status, falls through to the
                // 200 ms sleep and another try.
                if (client.GetAsync($"{_address}/api/AerialPhoto/years").GetAwaiter().GetResult().IsSuccessStatusCode)
                {
                    return;
                }
            }
            catch (Exception)
            {
                // Not listening yet.
            }

            Thread.Sleep(200);
        }

        // Cleans up the process and the variable before throwing, so a later Use can try again
        // from scratch.
        Dispose();
        throw new TimeoutException("GeoDataServer did not answer within 30 seconds.");
    }

    // The server's build output, with the default layout (stubs/GeoDataServer/bin/...) or an --artifacts-path
    // layout (<artifacts>/bin/GeoDataServer/...), searched from the test assembly's folder upwards.
    private static string FindServer()
    {
        // Walks from the test assembly's folder up to the root. The first level that holds a match
        // wins, so a nearer build shadows one higher up.
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
        {
            foreach (var candidate in new[] { Path.Combine(dir.FullName, "GeoDataServer"), Path.Combine(dir.FullName, "stubs", "GeoDataServer", "bin") })
            {
                if (!Directory.Exists(candidate))
                {
                    continue;
                }

                // Accepts only a dll that has its runtimeconfig.json beside it, which is what a
                // launchable app has. If there are several builds, the most recently written one
                // wins.
                var found = Directory.GetFiles(candidate, "GeoDataServer.dll", SearchOption.AllDirectories)
                    .Where(f => File.Exists(Path.Combine(Path.GetDirectoryName(f), "GeoDataServer.runtimeconfig.json")))
                    .OrderByDescending(File.GetLastWriteTimeUtc)
                    .FirstOrDefault();
                if (found != null)
                {
                    return found;
                }
            }
        }

        return null;
    }

    public void Dispose()
    {
        if (_process != null && !_process.HasExited)
        {
            _process.Kill();
            // Waits at most 5 seconds after Kill before disposing the handle.
            _process.WaitForExit(5000);
        }

        _process?.Dispose();
        _process = null;
        Environment.SetEnvironmentVariable("IXLEREX_SERVER", null);
    }
}
