/*
 * Keeps the list of server jobs in step with the notification service's `JobChanged` events. Each
 * event is matched to a row by `JobId`: Added creates a row, while Updated, Failed and Completed
 * change an existing one. A Completed event immediately starts `Download` on the captured
 * synchronization context. `Download` picks a service by the job's topic, marks the job
 * `HasDownloaded` on success, and writes failures into the job's `ErrorMessage`. The three
 * commands pass the bound row to `Download`, `Cancel` or `Remove`, and each command is enabled
 * only by the same job state its method checks.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.DataModels.Bag3D;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Notifications;

/// <summary>
/// The notifications tab: lists the server jobs reported over SignalR and, when one completes,
/// fetches its result and inserts it into the active drawing. The job's topic is its JobKey (the
/// job name up to the first underscore, e.g. "bgt").
/// </summary>
public class NotificationViewModel : ViewModelBase, INotificationViewModel
{
    /// <summary>
    /// Topics whose result arrives as a `DrawingModel`; `Download` matches them case-insensitively.
    /// </summary>
    private static readonly string[] _drawingTopics = { "bgt", "brk", "gwsw", "nap" };

    private readonly IViewModelFactory _viewModelFactory;
    private readonly INotificationService _notificationService;
    private readonly IDrawHandler _drawHandler;
    private readonly IAerialPhotoService _aerialPhotoService;
    private readonly IBuildings3DService _buildings3DService;
    private readonly IDialogManager _dialogManager;
    /// <summary>
    /// Null when the constructor runs on a thread without a context; `RunOnContext` then runs the
    /// work on the calling thread.
    /// </summary>
    private readonly SynchronizationContext _context;

    public NotificationViewModel(IViewModelFactory viewModelFactory, INotificationService notificationService,
        IDrawHandler drawHandler, IAerialPhotoService aerialPhotoService, IBuildings3DService buildings3DService,
        IDialogManager dialogManager)
    {
        _viewModelFactory = viewModelFactory;
        _notificationService = notificationService;
        _drawHandler = drawHandler;
        _aerialPhotoService = aerialPhotoService;
        _buildings3DService = buildings3DService;
        _dialogManager = dialogManager;
        // Results are inserted on the thread that built this view model (AutoCAD's), not on the
        // SignalR thread that raises the events.
        _context = SynchronizationContext.Current;

        // Each command parameter is the bound job row. A parameter that is not an `ICloudJob`
        // becomes null, so the command is disabled and the method returns early.
        CommandDownload = new RelayCommand(async x => await Download(x as ICloudJob), x => (x as ICloudJob)?.CanDownload == true, "Notificaties - Downloaden");
        CommandCancel = new RelayCommand(async x => await Cancel(x as ICloudJob), x => (x as ICloudJob)?.IsRunning == true, "Notificaties - Annuleren");
        CommandRemove = new RelayCommand(async x => await Remove(x as ICloudJob), x => x is ICloudJob, "Notificaties - Verwijderen");

        _notificationService.JobChanged += OnJobChanged;
    }

    public MultiThreadObservableCollection<ICloudJob> CloudJobs { get; set; } = new();

    public ICommand CommandDownload { get; }
    public ICommand CommandCancel { get; }
    public ICommand CommandRemove { get; }

    private void OnJobChanged(JobChangedEventArgs args)
    {
        // The lookup is by `JobId`. Events for unknown jobs fall through the `when` guards and are
        // ignored, except Added.
        var job = CloudJobs.FirstOrDefault(x => x.JobId == args.JobId);
        switch (args.Type)
        {
            case JobChangedType.Added:
                // A duplicate Added event for a known `JobId` is ignored, so the list never holds
                // two rows for one job.
                if (job == null && args.JobData != null)
                {
                    var data = args.JobData;
                    // Inserting at index 0 puts the newest job first. A null `JobName` becomes
                    // empty, so `JobKey` is not null for jobs created here. The timestamp is the
                    // local time the event arrived.
                    CloudJobs.Insert(0, _viewModelFactory.CreateCloudJob(data.JobId, data.JobTitle, data.JobName ?? string.Empty,
                        data.BoundaryHandle, data.BoundaryHandleValue, DateTime.Now, data.NumberOfTasks));
                }
                break;
            case JobChangedType.Updated when job != null:
                // Updated events must carry a `ProgressMessage`; its title is translated by the
                // `TitleCurrentTask` setter.
                var progress = args.ProgressMessage;
                job.TitleCurrentTask = progress.Title;
                job.CurrentCount = progress.Count;
                job.TotalCount = progress.TotalNumber;
                job.EstimatedDuration = progress.EstimatedDuration;
                break;
            case JobChangedType.Failed when job != null:
                // Clearing `IsRunning` disables Cancel. `HasFailed` keeps `CanDownload` false
                // afterwards.
                job.IsRunning = false;
                job.ErrorMessage = args.ErrorMessage;
                job.HasFailed = true;
                break;
            case JobChangedType.Completed when job != null:
                job.IsRunning = false;
                // `IsCompleted` must be set before `Download` runs, because `Download` returns at
                // once unless `CanDownload`, which requires `IsCompleted`.
                job.IsCompleted = true;
                // The returned task is not awaited here; `Download` catches its own exceptions.
                RunOnContext(() => Download(job));
                break;
        }
    }

    private void RunOnContext(Func<Task> action)
    {
        // `Post` is asynchronous, so `OnJobChanged` returns before the download starts. On the
        // context's own thread the action runs directly instead.
        if (_context != null && SynchronizationContext.Current != _context)
        {
            _context.Post(async _ => await action(), null);
        }
        else
        {
            _ = action();
        }
    }

    /// <summary>
    /// Vector data and NAP heights come as a drawing model and are attached as an external
    /// reference clipped to the boundary; images are downloaded into the drawing folder; 3D BAG
    /// buildings are drawn as blocks. Other topics (e.g. KLIC, which fetches its own result) are
    /// left alone.
    /// </summary>
    private async Task Download(ICloudJob job)
    {
        // Repeats the command's enable condition, because the Completed handler calls this method
        // without going through the command.
        if (job == null || !job.CanDownload)
        {
            return;
        }

        var topic = job.JobKey ?? string.Empty;
        // Setting this makes `CanDownload` false, so the download command is disabled until the
        // `finally` block clears the flag again, early returns included.
        job.IsDownloading = true;
        try
        {
            if (_drawingTopics.Contains(topic, StringComparer.OrdinalIgnoreCase))
            {
                var model = await _notificationService.DownloadPdokResult<DrawingModel>(job.JobId, topic);
                // A null result returns without setting `HasDownloaded`; the `finally` block still
                // clears `IsDownloading`.
                if (model == null) return;
                // Example: topic "bgt" with job id "42" gives the file name "bgt_42.dwg".
                await _drawHandler.CreateDrawingAsExternalReference(model, $"{topic}_{job.JobId}.dwg", job.BoundaryHandleValue);
            }
            else if (topic.Equals("bag3d", StringComparison.OrdinalIgnoreCase))
            {
                var result = await _notificationService.DownloadPdokResult<Bag3DRootObject>(job.JobId, topic);
                if (result?.Buildings == null) return;
                // `HasDownloaded` is set once `ShowProgress` returns.
                _dialogManager.ShowProgress(progressHelper => _buildings3DService.CreateBuildings(result.Buildings.Values, progressHelper));
            }
            else if (TryGetMapType(topic, out var mapType))
            {
                await _aerialPhotoService.DownloadAerialPhotos(job.JobId, job.BoundaryHandleValue, mapType);
            }
            else
            {
                // Unknown topics end here, so `HasDownloaded` stays false and nothing is inserted.
                return;
            }

            job.HasDownloaded = true;
        }
        catch (Exception ex)
        {
            // `HasFailed` is not set, so after the `finally` block `CanDownload` is true again and
            // the user can retry through the command.
            job.ErrorMessage = ex.Message;
            Logger.LogException(ex, $"An exception occurred while inserting the result of {topic} job {job.JobId}: {{0}}");
        }
        finally
        {
            job.IsDownloading = false;
        }
    }

    private async Task Cancel(ICloudJob job)
    {
        // The job's state changes only when the service reports success; on false the job stays
        // running and can be cancelled again.
        if (job != null && job.IsRunning && await _notificationService.Cancel(job.JobId, job.JobKey))
        {
            job.IsRunning = false;
            job.IsCancelled = true;
        }
    }

    private async Task Remove(ICloudJob job)
    {
        if (job != null)
        {
            // The row is removed only after the service call completes; if the call throws, the
            // row stays in the list.
            await _notificationService.Remove(job.JobId, job.JobKey);
            CloudJobs.Remove(job);
        }
    }

    private static bool TryGetMapType(string topic, out MapType mapType)
    {
        // Lower-casing makes the match case-insensitive, like the other topic checks. `topic` is
        // non-null because `Download` replaces null with empty.
        switch (topic.ToLowerInvariant())
        {
            case "aerialphoto":
                mapType = MapType.Aerial;
                return true;
            case "infraredphoto":
                mapType = MapType.Infrared;
                return true;
            case "bgtmap":
                mapType = MapType.BgtMap;
                return true;
            default:
                mapType = default;
                return false;
        }
    }
}
