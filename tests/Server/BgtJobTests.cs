using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Data.Clients;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Tests.Support;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Server;

[Collection("IXLEREX_SERVER")]
public class BgtJobTests
{
    private readonly LocalServer _server;

    public BgtJobTests(LocalServer server)
    {
        _server = server;
    }

    [Fact]
    public async Task BgtJob_IsReportedOverTheHub_AndItsResultHoldsFeaturesInsideThePolygon()
    {
        _server.Use();
        var factory = new ClientFactory();
        var client = factory.GetCreateGeoDataClient(Language.EnglishUS());
        var completed = new TaskCompletionSource<string>();
        factory.GetCreateSignalRClient().JobCompleted += id => completed.TrySetResult(id);
        var boundary = new ICoordinate[] { new Coordinate(155000, 463000), new Coordinate(155200, 463000), new Coordinate(155200, 463150), new Coordinate(155000, 463150) };
        var request = new BgtRequest(boundary, new[] { "pand" }, false, new List<IPdokOverride>(), "T18", "T18");

        var jobId = await client.PostJobRequest(request, "bgt", "2AF", 687);
        var finished = await Task.WhenAny(completed.Task, Task.Delay(TimeSpan.FromSeconds(30)));
        await factory.GetCreateSignalRClient().StopConnection();
        var drawing = await client.GetJobResult<DrawingModel>(jobId, "bgt", true, "2.0");

        Assert.Same(completed.Task, finished);
        Assert.Equal(jobId, completed.Task.Result);
        var entities = drawing.DrawingItemsPerGroup["pand"].ToList();
        Assert.NotEmpty(entities);
        Assert.All(entities.SelectMany(e => e.Coordinates), c => Assert.True(c.X >= 155000 && c.X <= 155200 && c.Y >= 463000 && c.Y <= 463150));
    }
}
