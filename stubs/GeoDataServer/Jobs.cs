// Stand-in for the maker's back end: job bookkeeping and the SignalR hub that reports started, progress, completion and failure.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace GeoDataServer;

public class JobHub : Hub;

public class Job(string id, string topic)
{
    public string Id { get; } = id;
    public string Topic { get; } = topic;
    public volatile bool Cancelled;
    public byte[]? Result;
    public string? Error;
}

public record ImageFile(int Year, int Zoom, byte[] Bytes);

public class JobStore(IHubContext<JobHub> hub, ILogger<JobStore> log)
{
    public readonly ConcurrentDictionary<string, Job> Jobs = new(StringComparer.OrdinalIgnoreCase);
    public readonly ConcurrentDictionary<string, ImageFile> Images = new(StringComparer.OrdinalIgnoreCase);
    public readonly ConcurrentDictionary<string, (string Name, byte[] Bytes)> Uploads = new(StringComparer.OrdinalIgnoreCase);
    public TimeSpan StepDelay = TimeSpan.FromMilliseconds(150);

    // Answers the POST with the job id; the work and the hub messages start only once that answer has gone out.
    public IResult Start(HttpContext ctx, string topic, string title, Func<Job, (object Result, int Tasks)> work)
    {
        var q = ctx.Request.Query;
        string cid = q["connectionId"].ToString();
        string? handle = q["boundaryHandle"].ToString() is { Length: > 0 } h ? h : null;
        long? handleValue = long.TryParse(q["boundaryHandleValue"], out var v) ? v : null;
        var job = new Job(Guid.NewGuid().ToString("N"), topic);
        Jobs[job.Id] = job;
        ctx.Response.OnCompleted(() =>
        {
            _ = Task.Run(() => Run(job, cid, title, handle, handleValue, work));
            return Task.CompletedTask;
        });
        return Results.Text(job.Id);
    }

    async Task Run(Job job, string cid, string title, string? handle, long? handleValue, Func<Job, (object Result, int Tasks)> work)
    {
        Task Send(string method, object arg) => cid.Length == 0 ? Task.CompletedTask : hub.Clients.Client(cid).SendAsync(method, arg);
        try
        {
            object? result = null;
            int tasks = 1;
            try { (result, tasks) = work(job); }
            catch (JobRejected e) { job.Error = e.Message; }
            await Send("NotifyJobStarted", new
            {
                JobId = job.Id, JobName = $"{job.Topic}_{job.Id}", JobTitle = title, NumberOfTasks = tasks,
                BoundaryHandle = handle, BoundaryHandleValue = handleValue
            });
            for (int i = 1; i <= tasks && job.Error == null; i++)
            {
                await Task.Delay(StepDelay);
                if (job.Cancelled) return;
                await Send("NotifyProgress", new
                {
                    JobId = job.Id, Title = "ProcessingData", Count = i, TotalNumber = tasks, EstimatedDuration = StepDelay * (tasks - i)
                });
            }
            await Task.Delay(StepDelay);
            if (job.Cancelled) return;
            if (job.Error != null)
            {
                await Send("NotifyFailure", new { JobId = job.Id, ErrorMessage = job.Error });
                return;
            }
            job.Result = JsonSerializer.SerializeToUtf8Bytes(result, Json.Options);
            await Send("NotifyCompletion", job.Id);
        }
        catch (Exception e)
        {
            job.Error ??= e.Message;
            log.LogError(e, "Job {Id} ({Topic}) failed", job.Id, job.Topic);
            await Send("NotifyFailure", new { JobId = job.Id, ErrorMessage = job.Error });
        }
    }

    // The result of a finished job: its download address when asStream=false, otherwise the JSON itself.
    public IResult Result(HttpContext ctx, string topic, string jobId)
    {
        if (!Jobs.TryGetValue(jobId, out var job) || !job.Topic.Equals(topic, StringComparison.OrdinalIgnoreCase) || job.Cancelled)
            return Results.NotFound($"No {topic} job {jobId}.");
        if (job.Error != null) return Results.Conflict(job.Error);
        if (job.Result == null) return Results.Conflict($"Job {jobId} is still running.");
        if (ctx.Request.Query["asStream"].ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
            return Results.Text($"{ctx.Request.Scheme}://{ctx.Request.Host}/blob/{job.Id}");
        return Results.Bytes(job.Result, "application/json");
    }

    public IResult Blob(string id) =>
        Jobs.TryGetValue(id, out var job) && job.Result != null ? Results.Bytes(job.Result, "application/json") : Results.NotFound();

    public IResult Cancel(string topic, string jobId)
    {
        if (!Jobs.TryGetValue(jobId, out var job) || !job.Topic.Equals(topic, StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
        if (job.Result != null || job.Error != null) return Results.Conflict($"Job {jobId} has already ended.");
        job.Cancelled = true;
        return Results.Ok();
    }

    public IResult Remove(string topic, string jobId)
    {
        if (!Jobs.TryGetValue(jobId, out var job) || !job.Topic.Equals(topic, StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
        job.Cancelled = true;
        Jobs.TryRemove(jobId, out _);
        foreach (var name in Images.Keys.Where(k => k.Contains(jobId, StringComparison.OrdinalIgnoreCase))) Images.TryRemove(name, out _);
        return Results.Ok();
    }
}
