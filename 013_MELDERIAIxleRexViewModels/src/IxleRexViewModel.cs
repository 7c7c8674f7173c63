/*
 * Root view model of the main panel: it holds a child view model for each tab, tracks login and
 * license state from the user service, and keeps panel choices in GeneralSettings. The constructor
 * subscribes to LoggedIn and LoggedOut through EnableLicenseCheck, so those events update
 * IsLoggedIn, HasActiveLicense and LicenseCheckFailedMessage. A download started in the PDOK or 3D
 * buildings view model sets HasUnseenDownloads until a Notifications tab is selected. Changes to
 * NlcsViewModel.IsUpdatingStyles are relayed so the scale flags refresh. Selected tab, annotative
 * scaling and tooltip mode are read from and written straight to GeneralSettings.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Users.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.ComponentModel;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels;

public class IxleRexViewModel : ViewModelBase, IIxleRexViewModel
{
    private readonly IDocumentManager _documentManager;
    private readonly AppEnvironment _environment;
    private readonly IUserService _userService;
    private readonly ILanguageResourceManager _languageResourceManager;

    public IxleRexViewModel(
        IDocumentManager documentManager,
        INlcsViewModel nlcsViewModel,
        INotificationViewModel notificationsViewModel,
        IPdokViewModel pdokViewModel,
        IBuildings3DViewModel buildings3DViewModel,
        IAnalysisViewModel analysisViewModel,
        IKlicViewModel klicViewModel,
        IToolsViewModel toolsViewModel,
        GeneralSettings generalSettings,
        AppEnvironment environment,
        IUserService userService,
        ILanguageResourceManager languageResourceManager)
    {
        _documentManager = documentManager;
        NlcsViewModel = nlcsViewModel;
        NotificationsViewModel = notificationsViewModel;
        PdokViewModel = pdokViewModel;
        KlicViewModel = klicViewModel;
        Buildings3DViewModel = buildings3DViewModel;
        AnalysisViewModel = analysisViewModel;
        ToolsViewModel = toolsViewModel;
        _environment = environment;
        _userService = userService;
        _languageResourceManager = languageResourceManager;
        GeneralSettings = generalSettings;
        EnableLicenseCheck();
        CommandLogIn = new RelayCommand(_ => _userService.GetUserLicense());
        CommandLogOut = new RelayCommand(_ => _userService.LogOut());
        // Any download start in these two child view models flags unseen downloads;
        // SelectedTabName clears the flag.
        PdokViewModel.DownloadStarted += () => HasUnseenDownloads = true;
        Buildings3DViewModel.DownloadStarted += () => HasUnseenDownloads = true;
        // Relays IsUpdatingStyles changes so CanUpdateScale, IsUpdatingStyle and EnableUpdateScale
        // refresh in the view.
        NlcsViewModel.PropertyChanged += NlcsViewModel_PropertyChanged;
    }

    public INlcsViewModel NlcsViewModel { get; }
    public IAnalysisViewModel AnalysisViewModel { get; }
    public IPdokViewModel PdokViewModel { get; }
    public IKlicViewModel KlicViewModel { get; }
    public IBuildings3DViewModel Buildings3DViewModel { get; }
    public INotificationViewModel NotificationsViewModel { get; }
    public IToolsViewModel ToolsViewModel { get; }
    public GeneralSettings GeneralSettings { get; }
    public ICommand CommandLogIn { get; }
    public ICommand CommandLogOut { get; }
    public ICommand CommandOpenInfo { get; set; }
    public bool HasUnseenDownloads
    {
        get => _hasUnseenDownloads;
        set
        {
            _hasUnseenDownloads = value;
            NotifyPropertiesChanged(nameof(HasUnseenDownloads));
        }
    }
    
    public string SelectedTabName
    {
        get => GeneralSettings.LastSelectedPanel;
        set
        {
            // The flag clears only on a real change to a name containing "Notifications"; setting
            // the same name again leaves it set. Moving from "Pdok" to "Notifications" clears it.
            if (GeneralSettings.LastSelectedPanel != value && value.Contains("Notifications"))
                HasUnseenDownloads = false;

            GeneralSettings.LastSelectedPanel = value;
            // The scale flags depend on the tab name, so their changes are raised here as well.
            NotifyPropertiesChanged(nameof(EnableScaleOptions), nameof(CanUpdateScale));
        }
    }

    /// <summary>
    /// Case-sensitive substring tests on the tab name; a null name yields false for each, so scale
    /// options stay off until a tab is chosen.
    /// </summary>
    public bool EnableScaleOptions => SelectedTabName?.Contains("Klic") == true
        || SelectedTabName?.Contains("Nlcs") == true
        || SelectedTabName?.Contains("Analysis") == true
        || SelectedTabName?.Contains("Pdok") == true
        || SelectedTabName?.Contains("Notifications") == true;

    public bool CanUpdateScale => EnableScaleOptions && !NlcsViewModel.IsUpdatingStyles;
    public bool IsUpdatingStyle => NlcsViewModel.IsUpdatingStyles;
    /// <summary>
    /// Manual scale updates are off while styles update or while annotative scaling is on.
    /// </summary>
    public bool EnableUpdateScale => !IsUpdatingStyle && !UseAnnotativeScaling;

    public bool UseAnnotativeScaling
    {
        // A setting that was never stored counts as false.
        get => GeneralSettings.UseAnnotativeScaling ?? default;
        set
        {
            GeneralSettings.UseAnnotativeScaling = value;
            NotifyPropertiesChanged(nameof(UseAnnotativeScaling), nameof(EnableUpdateScale));
        }
    }
    
    public string Environment
    {
        // The enum's default value shows as an empty string; any other value shows its name.
        get => _environment == default ? string.Empty : _environment.ToString();
    }
    
    public bool TooltipMode_Off
    {
        get => TooltipMode == TooltipMode.Off;
        // Only true is acted on; setting false leaves TooltipMode unchanged, so only the option
        // being switched on decides the mode.
        set { if (value) TooltipMode = TooltipMode.Off; }
    }

    public bool TooltipMode_Default
    {
        get => TooltipMode == TooltipMode.Default;
        set { if (value) TooltipMode = TooltipMode.Default; }
    }

    public bool TooltipMode_Custom
    {
        get => TooltipMode == TooltipMode.Custom;
        set { if (value) TooltipMode = TooltipMode.Custom; }
    }

    private TooltipMode TooltipMode
    {
        // An unset setting falls back to Default; the setter stores the mode and applies it to the
        // active document's editor, skipping that step when no document is open.
        get => GeneralSettings.TooltipMode ?? TooltipMode.Default;
        set
        {
            GeneralSettings.TooltipMode = value;
            _documentManager.ActiveDocument?.Editor.ToggleTooltipMode(value);
        }
    }
    
    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        set
        {
            _isLoggedIn = value;
            NotifyPropertiesChanged(nameof(IsLoggedIn));
        }
    }

    public bool HasActiveLicense
    {
        get => _hasActiveLicense;
        set
        {
            _hasActiveLicense = value;
            NotifyPropertiesChanged(nameof(HasActiveLicense));
        }
    }

    public string LicenseCheckFailedMessage
    {
        get => _licenseCheckFailedMessage;
        set
        {
            _licenseCheckFailedMessage = value;
            NotifyPropertiesChanged(nameof(LicenseCheckFailedMessage));
        }
    }

    private bool _hasActiveLicense;
    private string _licenseCheckFailedMessage;
    private bool _hasUnseenDownloads;
    private bool _isLoggedIn;

    public void CheckLicense()
    {
        // Requests the license at most once per instance; a LoggedIn event also sets the guard, so
        // after a login this call does nothing.
        if (_hasCheckedLicense)
            return;

        _userService.GetUserLicense();
        _hasCheckedLicense = true;
    }

    private bool _hasCheckedLicense;

    private void EnableLicenseCheck()
    {
        _userService.LoggedIn += (n, l) => UpdateLicense(n, l);
        _userService.LoggedOut += OnLoggedOut;
    }

    /// <summary>
    /// Handles LoggedIn in three cases: a valid license turns HasActiveLicense on; an invalid one
    /// shows the translated text for its Feedback key; no license shows the no-license text with
    /// the user name filled in. Any call marks the license as checked.
    /// </summary>
    private void UpdateLicense(string userName, ILicenseInfo license)
    {
        IsLoggedIn = true;
        _hasCheckedLicense = true;

        if (license is not null)
        {
            if (license.IsValid)
            {
                HasActiveLicense = true;
            }
            else
            {
                HasActiveLicense = false;
                LicenseCheckFailedMessage = _languageResourceManager.GetTranslatedValueByKey(license.Feedback);
            }
        }
        else
        {
            HasActiveLicense = false;
            // The translated template receives the user name as its first format argument.
            LicenseCheckFailedMessage = string.Format(_languageResourceManager.GetTranslatedValueByKey("UserInfo_Login_NoLicense"), userName);
        }
    }

    private void OnLoggedOut()
    {
        // Logging out clears both flags and replaces the message with the log-in prompt.
        IsLoggedIn = false;
        HasActiveLicense = false;
        LicenseCheckFailedMessage = _languageResourceManager.GetTranslatedValueByKey("UserInfo_Login_PleaseLogIn");
    }

    private void NlcsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only IsUpdatingStyles is relayed, and the three flags derived from it are raised
        // together.
        if (e.PropertyName == nameof(NlcsViewModel.IsUpdatingStyles))
            NotifyPropertiesChanged(nameof(CanUpdateScale), nameof(IsUpdatingStyle), nameof(EnableUpdateScale));

    }
}
