/*
 * Holds one server job's fixed identity, set once in the constructor, next to its changing
 * progress and outcome, so the notifications tab can bind to it. Every mutable property raises a
 * change notification when set. The four flags that `CanDownload` is derived from also announce
 * `CanDownload`, so a bound download button re-evaluates as soon as any of them flips. A new job
 * starts out running. Subclasses only have to supply `Type`.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;

namespace MELDERIA.IxleRex.ViewModels.Notifications;

/// <summary>
/// A job on the server as the notifications tab shows it; the SignalR events update its state.
/// </summary>
public abstract class CloudJob : NotifyChangeBase, ICloudJob
{
    /// <summary>
    /// May be null; `TitleCurrentTask` then keeps the title exactly as the server sent it, because
    /// of the `?.` call.
    /// </summary>
    private readonly ILanguageResourceManager _languageResourceManager;
    private int _currentCount;
    private int _currentTaskNumber;
    private string _errorMessage;
    private TimeSpan _estimatedDuration;
    private bool _hasFailed;
    private bool _isCancelled;
    private bool _isCompleted;
    private bool _isRunning;
    private string _titleCurrentTask;
    private int _totalCount;
    private bool _isDownloading;
    private bool _hasDownloaded;

    /// <summary>
    /// `jobName` is stored as `JobKey`. `numberOfTasks` defaults to 0 when the caller has no count.
    /// </summary>
    protected CloudJob(ILanguageResourceManager languageResourceManager, string jobId, string jobTitle, string jobName,
        string boundaryHandle, long? boundaryHandleValue, DateTime timeStamp, int numberOfTasks = 0)
    {
        _languageResourceManager = languageResourceManager;
        JobId = jobId;
        JobTitle = jobTitle;
        JobKey = jobName;
        BoundaryHandle = boundaryHandle;
        BoundaryHandleValue = boundaryHandleValue;
        Created = timeStamp;
        NumberOfTasks = numberOfTasks;
        // The field is set directly, without a notification, so a new job counts as running from
        // the start and its cancel command is enabled immediately.
        _isRunning = true;
    }

    public string BoundaryHandle { get; }
    public long? BoundaryHandleValue { get; }
    public DateTime Created { get; }
    public string JobId { get; }
    /// <summary>
    /// The protected setter lets a subclass replace the key after construction; outside code can
    /// only read it.
    /// </summary>
    public string JobKey { get; protected set; }
    public string JobTitle { get; }
    public int NumberOfTasks { get; }
    public abstract CloudJobType Type { get; }

    public int CurrentCount
    {
        get => _currentCount;
        set { _currentCount = value; NotifyPropertyChanged(); }
    }

    public int CurrentTaskNumber
    {
        get => _currentTaskNumber;
        set { _currentTaskNumber = value; NotifyPropertyChanged(); }
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        set { _errorMessage = value; NotifyPropertyChanged(); }
    }

    public TimeSpan EstimatedDuration
    {
        get => _estimatedDuration;
        set { _estimatedDuration = value; NotifyPropertyChanged(); }
    }

    public bool HasFailed
    {
        get => _hasFailed;
        // `CanDownload` reads this flag, so `CanDownload` is named here too. Without it, a bound
        // download button would keep its old enabled state.
        set { _hasFailed = value; NotifyPropertiesChanged(nameof(HasFailed), nameof(CanDownload)); }
    }

    public bool IsCancelled
    {
        get => _isCancelled;
        set { _isCancelled = value; NotifyPropertiesChanged(nameof(IsCancelled), nameof(CanDownload)); }
    }

    public bool IsCompleted
    {
        get => _isCompleted;
        set { _isCompleted = value; NotifyPropertiesChanged(nameof(IsCompleted), nameof(CanDownload)); }
    }

    public bool IsRunning
    {
        get => _isRunning;
        set { _isRunning = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// The server sends a progress title such as "ProcessingData"; it is shown through the resource
    /// key Notifications_Task_{title}, or as sent when that key has no text.
    /// </summary>
    public string TitleCurrentTask
    {
        get => _titleCurrentTask;
        set
        {
            // Empty or null titles skip the lookup. For "ProcessingData", the text under
            // Notifications/Task/ProcessingData is used if it exists.
            var translated = string.IsNullOrEmpty(value) ? null : _languageResourceManager?.GetTranslatedTextValue("Notifications", "Task", value);
            // A null or empty translation falls back to the raw value, so "ProcessingData" is
            // shown as is when the key has no text.
            _titleCurrentTask = string.IsNullOrEmpty(translated) ? value : translated;
            NotifyPropertyChanged();
        }
    }

    public int TotalCount
    {
        get => _totalCount;
        set { _totalCount = value; NotifyPropertyChanged(); }
    }

    public bool IsDownloading
    {
        get => _isDownloading;
        set { _isDownloading = value; NotifyPropertiesChanged(nameof(IsDownloading), nameof(CanDownload)); }
    }

    /// <summary>
    /// Example: a completed job that has not failed or been cancelled is downloadable. While its
    /// download runs, `IsDownloading` makes this false, which blocks a second concurrent download.
    /// </summary>
    public bool CanDownload => IsCompleted && !HasFailed && !IsCancelled && !IsDownloading;

    public bool HasDownloaded
    {
        get => _hasDownloaded;
        // Not part of `CanDownload`, so a job that has already downloaded successfully can still
        // be downloaded again.
        set { _hasDownloaded = value; NotifyPropertyChanged(); }
    }
}
