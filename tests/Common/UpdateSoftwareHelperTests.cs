using System.Net;
using System.Net.Sockets;
using System.Text;
using MELDERIA.Desktop.Common.Utils;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Common;

[Collection("IXLEREX_SERVER")]
public class UpdateSoftwareHelperTests
{
    [Fact]
    public async Task CheckThenDownload_ReadsTheVersionAnswerAndSavesTheInstallerLocally()
    {
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        var requested = new List<string>();
        var fileName = $"setup-{Guid.NewGuid():N}.msi";
        var installer = Encoding.ASCII.GetBytes("installer bytes");

        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var serving = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                var path = context.Request.Url.AbsolutePath;
                lock (requested) requested.Add(path);
                var body = path.StartsWith("/version/download/")
                    ? installer
                    : Encoding.UTF8.GetBytes($"{{\"IsLatestVersion\":false,\"UpdateRequired\":true,\"Name\":\"{fileName}\"}}");
                context.Response.ContentType = path.StartsWith("/version/download/") ? "application/octet-stream" : "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });

        Environment.SetEnvironmentVariable("IXLEREX_SERVER", $"http://127.0.0.1:{port}");
        var helper = new UpdateSoftwareHelper("1.2.3.4", "production", "IXLEREX", "2024");

        var check = await helper.CheckVersionAsync();
        Assert.False(check.IsLatestVersion);
        Assert.True(helper.IsUpdateRequired);
        Assert.True(helper.IsVersionCheckCompleted);

        var download = await helper.DownloadLatestVersion();
        listener.Stop();
        Environment.SetEnvironmentVariable("IXLEREX_SERVER", null);
        try
        {
            Assert.True(download.IsOk());
            Assert.Equal(fileName, Path.GetFileName(download.Result));
            Assert.Equal(installer, File.ReadAllBytes(download.Result));
            Assert.Contains("/version/production/IXLEREX/2024/1.2.3.4", requested);
            Assert.Contains("/version/download/production/IXLEREX/2024", requested);
        }
        finally
        {
            File.Delete(download.Result);
        }
    }
}
