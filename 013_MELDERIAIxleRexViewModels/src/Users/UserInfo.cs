/*
 * Tracks the signed-in user and licence for display. It subscribes to the user service's LoggedIn
 * and LoggedOut events and requests the licence once during construction; both events funnel into
 * UpdateLicense, which replaces the stored licence and notifies bindings. The command results are
 * ignored, so state changes arrive only through those events.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Users.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Users
{
    public class UserInfo : ViewModelBase, IUserInfo
    {
        private readonly IUserService _userService;
        private readonly ILanguageResourceManager _languageResourceManager;

        private ILicenseInfo _license;
        private bool _isLoggedIn;
        private string _userName;

        public UserInfo(IUserService licenseService, ILanguageResourceManager languageResourceManager)
        {
            _userService = licenseService;
            _languageResourceManager = languageResourceManager;
            
            CheckLicense();
            
            CommandLogIn = new RelayCommand(_ => _userService.GetUserLicense());
            CommandLogOut = new RelayCommand(_ => LogOut());
        }

        public ICommand CommandLogIn { get; set; }
        public ICommand CommandLogOut { get; set; }

        public bool IsLoggedIn { 
            get => _isLoggedIn;
            private set
            {
                _isLoggedIn = value;
                NotifyPropertiesChanged(nameof(IsLoggedIn));
            }
        }
        
        /// <summary>
        /// False unless logged in with a licence that reports itself valid; a null licence
        /// short-circuits before IsValid is read.
        /// </summary>
        public bool HasValidLicense => IsLoggedIn && _license is not null && _license.IsValid;

        /// <summary>
        /// Empty with no licence, the translated permanent-licence text when there is no expiration
        /// date, and otherwise the translated expiration text formatted with the date as its first
        /// argument.
        /// </summary>
        public string Expiration => _license is null ? string.Empty : 
                                    _license.ExpirationDate == null ? _languageResourceManager.GetTranslatedTextValue("UserInfo", "PermanentLicense") :
                                                                      string.Format(_languageResourceManager.GetTranslatedTextValue("UserInfo", "ExpirationDate"), _license.ExpirationDate);

        public string UserName { 
            get => _userName;
            private set
            {
                _userName = value;
                NotifyPropertiesChanged(nameof(UserName));
            } 
        }

        public string ManageAccountUrl => _userService.ManageAccountUrl;

        private void LogOut()
        {
            _userService.LogOut();
        }

        private void UpdateLicense(string userName, ILicenseInfo license, bool isLoggedIn)
        {
            _license = license;
            IsLoggedIn = isLoggedIn;
            UserName = userName;

            // Expiration and HasValidLicense have no setters and depend on _license, so they must
            // be announced here for bindings to refresh.
            NotifyPropertiesChanged(nameof(IsLoggedIn));
            NotifyPropertiesChanged(nameof(HasValidLicense));
            NotifyPropertiesChanged(nameof(Expiration));
            NotifyPropertiesChanged(nameof(UserName));
        }

        private void CheckLicense()
        {
            // Handlers are attached before the licence request so an event raised during that call
            // is not missed; the name comes from the licence when it has one, otherwise from the
            // event argument.
            _userService.LoggedIn += (name, license) => UpdateLicense(license?.UserName ?? name, license, true);
            _userService.LoggedOut += () => UpdateLicense(string.Empty, null, false);
            _userService.GetUserLicense();
        }
    }
}
