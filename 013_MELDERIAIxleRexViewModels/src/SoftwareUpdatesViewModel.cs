/*
 * Drives a software update window through start, downloading, finished and failed states;
 * IsOnStartScreen is true while none of the three flags is set. The download command fetches the
 * latest installer on a background task and keeps its path, and the install command then closes
 * the window and starts that installer. When rebootOnInstall is true, installing first waits for
 * IsWindowClosed and saves and closes AutoCAD. The suppress-notifications option writes straight
 * to GeneralSettings and requests a save.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels;

public class SoftwareUpdatesViewModel : ViewModelBase, ISoftwareUpdatesViewModel
{
    private readonly IUpdateSoftwareHelper _updateSoftwareHelper;
    private readonly IDocumentManager _documentManager;
    private readonly IProcessHandler _processHandler;
    private readonly GeneralSettings _generalSettings;
    private readonly bool _rebootOnInstall;

    private bool _isDownloading;
    private bool _downloadHasFinished;
    private bool _downloadHasFailed;
    private string _msiPath;

    public ICommand CommandDownload { get; }
    public ICommand CommandInstall { get; }
    public bool IsOnStartScreen => !IsDownloading && !DownloadHasFinished && !DownloadHasFailed;
    public bool IsDownloading
    {
        get => _isDownloading;
        private set
        {
            _isDownloading = value;
            NotifyPropertiesChanged(nameof(IsDownloading), nameof(IsOnStartScreen));
        }
    }
    public bool DownloadHasFinished
    {
        get => _downloadHasFinished;
        private set
        {
            _downloadHasFinished = value;
            NotifyPropertiesChanged(nameof(DownloadHasFinished), nameof(IsOnStartScreen));
        }
    }
    public bool DownloadHasFailed
    {
        get => _downloadHasFailed;
        private set
        {
            _downloadHasFailed = value;
            NotifyPropertiesChanged(nameof(DownloadHasFailed), nameof(IsOnStartScreen));
        }
    }
    public bool SuppressUpdateNotifications
    {
        get => _generalSettings.SuppressUpdateNotifications;
        set
        {
            _generalSettings.SuppressUpdateNotifications = value;
            // Each change is persisted at once through RequestSave.
            _generalSettings.RequestSave();
        }
    }
    public string WhatsNewURL => Data.Constants.Links.WebsiteWhatsNew;
    public bool IsClosingApplication { get; set; }
    public bool IsWindowClosed { get; set; }

    public SoftwareUpdatesViewModel(IUpdateSoftwareHelper updateSoftwareHelper, 
        IDocumentManager documentManager,
        IProcessHandler processHandler,
        GeneralSettings generalSettings,
        bool rebootOnInstall = true)
    {
        _updateSoftwareHelper = updateSoftwareHelper;
        _documentManager = documentManager;
        _generalSettings = generalSettings;
        _processHandler = processHandler; 
        CommandDownload = new RelayCommand(_ => DownloadLatest());
        CommandInstall = new RelayCommand(async _ => await Install());
        _rebootOnInstall = rebootOnInstall;
    }

    private void DownloadLatest()
    {
        // Set before the background task so the view leaves the start screen immediately.
        IsDownloading = true;
        #pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        // Not awaited; the state flags change from the background task when the download ends.
        Task.Run(async () =>
        {
            var response = await _updateSoftwareHelper.DownloadLatestVersion();
            IsDownloading = false;
            if (!response.IsOk())
            {
                DownloadHasFailed = true;
            }
            else
            {
                DownloadHasFinished = true;
                // Kept for Install, which does nothing until this holds the path of an existing
                // file.
                _msiPath = response.Result;
            }
        });
        #pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
    }

    private async Task Install()
    {
        // Nothing happens if no download succeeded or the file is gone.
        if (!string.IsNullOrEmpty(_msiPath) && File.Exists(_msiPath))
        {
            Close();
            
            if(_rebootOnInstall)
            {
                IsClosingApplication = true;
                // Polls every 100 ms until IsWindowClosed is true, so AutoCAD closes only after
                // this window.
                while (!IsWindowClosed)
                    await Task.Delay(100);

                _documentManager.SaveDocumentAndCloseAutoCAD(false);
            }
            // The second argument is the inverse of rebootOnInstall; without a reboot the
            // installer starts right after Close.
            _processHandler.StartProgram(_msiPath, !_rebootOnInstall);
        }
    }
}
