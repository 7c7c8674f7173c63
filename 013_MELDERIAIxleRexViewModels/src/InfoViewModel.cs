/*
 * Backs an information window that shows product, version, link and dependency details, and can
 * download and launch an installer for a newer release. The static Create awaits the version
 * service and then calls the private constructor, so every instance already holds its dependency
 * info and update flag. The update command runs Update, which downloads on a background task and
 * passes the installer path to Install. Install asks the user to confirm, requests the window to
 * close, waits for IsWindowClosed, then saves and closes AutoCAD before starting the installer.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using CancelComplete = MELDERIA.IxleRex.Core.Enumerations.ErrorOptions.CancelComplete;

namespace MELDERIA.IxleRex.ViewModels;

public class InfoViewModel : ViewModelBase, IInfoViewModel
{
    private readonly IUpdateSoftwareHelper _updateSoftwareHelper;
    private readonly IDocumentManager _documentManager;
    private readonly IMessageHandler _messageHandler;
    private readonly IProcessHandler _processHandler;
    private readonly IDependencyVersionInfo _dependencyVersionInfo;
    private string _thirdPartyText;
    private bool _isDownloadingUpdate;

    public ICommand CommandUpdate { get; }
    public IUserInfo UserInfo { get; set; }
    public string CurrentVersion { get; }
    public string ProductName { get; }
    public string Copyright { get; }
    public string CompanyName { get; }
    public bool NewVersionAvailable { get; }
    public bool IsWindowClosed { get; set; }
    /// <summary>
    /// False while a download runs, so the update button disables itself; the IsDownloadingUpdate
    /// setter raises a change for this property too.
    /// </summary>
    public bool CanDownloadUpdate => NewVersionAvailable && !IsDownloadingUpdate;
    public string CompanyWebsite => global::MELDERIA.IxleRex.Data.Constants.Links.Website;
    /// <summary>
    /// Drops the first eight characters and the last one of CompanyWebsite; a 30-character value
    /// gives 21 characters starting at index 8. The value needs at least nine characters or
    /// Substring throws.
    /// </summary>
    public string CompanyWebsiteShort => CompanyWebsite.Substring(8, CompanyWebsite.Length - 9);
    public string EULA => global::MELDERIA.IxleRex.Data.Constants.Links.WebsiteEULA;
    public string Privacy => global::MELDERIA.IxleRex.Data.Constants.Links.WebsitePrivacy;
    public string TermsAndConditions => global::MELDERIA.IxleRex.Data.Constants.Links.WebsiteTermsAndConditions;
    public string ThirdPartyText
    {
        get
        {
            // Loaded on first read and cached; an empty result is not cached, so the resource is
            // asked again on the next read.
            if (string.IsNullOrEmpty(_thirdPartyText))
                _thirdPartyText = Resource.GetThirdPartyLicensesText();

            return _thirdPartyText;
        }
    }

    public bool IsDownloadingUpdate
    {
        get => _isDownloadingUpdate;
        set
        {
            _isDownloadingUpdate = value;
            NotifyPropertiesChanged(nameof(IsDownloadingUpdate), nameof(CanDownloadUpdate));
        }
    }

    /// <summary>
    /// Joins the entries with commas and no spaces, so entries x and y give "x,y".
    /// </summary>
    public string NlcsVersions => string.Join(",", _dependencyVersionInfo.NlcsVersions);
    public string AhnVersion => _dependencyVersionInfo.AhnVersion;
    public string AhnServiceUrl => _dependencyVersionInfo.AhnServiceUrl;
    public string Bag3DVersion => _dependencyVersionInfo.Bag3DVersion;
    public string Bag3DReleaseNotesUrl => _dependencyVersionInfo.Bag3DReleaseNotesUrl;
    /// <summary>
    /// A null link constant surfaces as an empty string, so these two bindings receive no null.
    /// </summary>
    public string Nlcs50Url => Data.Constants.Links.NLCS50 ?? string.Empty;
    public string WhatsNewUrl => Data.Constants.Links.WebsiteWhatsNew ?? string.Empty;

    /// <summary>
    /// Private so that instances come only from Create, which awaits the version service first.
    /// </summary>
    private InfoViewModel(IUpdateSoftwareHelper updateSoftwareHelper,
            IUserInfo userInfo,
            IDocumentManager documentManager,
            IMessageHandler messageHandler,
            IProcessHandler processHandler,
            IDependencyVersionInfo dependencyVersionInfo,
            string productName,
            string copyright,
            string companyName,
            string currentVersion,
            bool newVersionAvailable)
    {
        _updateSoftwareHelper = updateSoftwareHelper;
        CurrentVersion = currentVersion;
        ProductName = productName;
        Copyright = copyright;
        CompanyName = companyName;
        NewVersionAvailable = newVersionAvailable;
        UserInfo = userInfo;
        _documentManager = documentManager;
        _messageHandler = messageHandler;
        _processHandler = processHandler;
        _dependencyVersionInfo = dependencyVersionInfo;
        CommandUpdate = new RelayCommand(_ => Update());
    }

    public static async Task<InfoViewModel> Create(IUpdateSoftwareHelper updateSoftwareHelper,
        IUserInfo userInfo,
        IDocumentManager documentManager,
        IMessageHandler messageHandler,
        IProcessHandler processHandler,
        IVersionService versionService,
        string productName,
        string copyright,
        string companyName)
    {
        var result = await versionService.GetVersionInfo();
        // An update is reported only when the version check has completed and the installed
        // version is not the latest; an unfinished check counts as no update.
        return new InfoViewModel(updateSoftwareHelper, userInfo, documentManager, messageHandler, processHandler, result, productName, copyright, companyName, updateSoftwareHelper.CurrentInstalledVersion, updateSoftwareHelper.IsVersionCheckCompleted && !updateSoftwareHelper.IsLatestVersion);
    }

    private void Update()
    {
        // Set before the task starts, so the button is disabled at once and a second click cannot
        // start another download.
        IsDownloadingUpdate = true;
        #pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        // Not awaited, so the command returns immediately; the flag and any message are updated
        // from the background task.
        Task.Run(async () =>
        {
            var response = await _updateSoftwareHelper.DownloadLatestVersion();
            // Cleared before the outcome is handled, so the button comes back after a failure.
            IsDownloadingUpdate = false;
            if (!response.IsOk())
                _messageHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "SoftwareUpdates_DownloadFailed");
            else
                await Install(response.Result);
        });
        #pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
    }

    private async Task Install(string msiPath)
    {
        // Offers Complete and Cancel; any answer other than Complete leaves the download unused
        // and closes nothing.
        var response = _messageHandler.ShowMessage(MessageOption.GenerateOptions(CancelComplete.Complete, CancelComplete.Cancel, _ => { }), "SoftwareUpdates_Install");
        if ((CancelComplete)response.Option == CancelComplete.Complete)
        {
            Close();

            // Polls every 500 ms until IsWindowClosed is true, so AutoCAD is closed only after
            // this window is gone.
            while (!IsWindowClosed)
                await Task.Delay(500);

            _documentManager.SaveDocumentAndCloseAutoCAD(false);

            // The installer starts only if the downloaded file still exists at this point.
            if (File.Exists(msiPath))
                _processHandler.StartProgram(msiPath, false);
        }
    }
}
