/*
 * Checks through the license proxy whether the current user may use a fixed scope and feature,
 * returning an operation result and raising LoggedIn or LoggedOut. A successful check marks the
 * user authorized and, if enabled, starts an hourly timer whose ticks recheck only after 09:00 on
 * the day following the last check; a failed recheck stops the timer.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Users.Interfaces;
using System;
using System.Diagnostics;
using System.Timers;
using Window = System.Windows.Window;
using Timer = System.Timers.Timer;

namespace MELDERIA.IxleRex.Users {
    public class UserService : IUserService, IDisposable {
        private readonly ILicenseManagerProxy _licenseManager;
        private readonly bool _enablePeriodicCheck;
        private Timer _timer;
        /// <summary>
        /// Gates the timer's recheck; set true by a valid check, false by LogOut, an invalid
        /// license or an error.
        /// </summary>
        private bool _authorized;

        private const string _scope = "gww.cad";
        private const string _feature = "all";
        /// <summary>
        /// One hour in milliseconds: 1000 × 60 × 60 = 3,600,000.
        /// </summary>
        private const double _timerInterval = 1000 * 60 * 60 * 1; // every hour
        private DateTime _nextCheck = DateTime.MinValue;

        public string ManageAccountUrl { get; }

        public event Action<string, ILicenseInfo> LoggedIn;

        public event Action LoggedOut;

        /// <param name="licenseManager">The license api.</param>
        /// <param name="enablePeriodicCheck">Periodically check if the user still has a valid license.</param>
        /// <param name="manageAccountUrl">Specific URL to call to manage users.</param>
        public UserService(ILicenseManagerProxy licenseManager, bool enablePeriodicCheck, string manageAccountUrl) {
            _licenseManager = licenseManager;
            _enablePeriodicCheck = enablePeriodicCheck;

            ManageAccountUrl = manageAccountUrl;
        }

        public IOperationResult<ILicenseInfo> GetUserLicense() {
            try {
                // Done before the proxy call, so a cancelled or failing check still pushes the
                // next recheck out.
                UpdateNextCheck(DateTime.Now);

                // Parent window for any login UI; this is IntPtr.Zero when the process has no main
                // window.
                var mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                var status = _licenseManager.UserHasLicense(_scope, _feature, false, mainWindowHandle);

                if (status.LoginCancelled == true) {
                    LoggedOut?.Invoke();

                    return OperationResult<ILicenseInfo>.FailureResult("UserInfo_Login_Cancelled");
                }

                if (status.Valid == true) {

                    var licenseInfo = status.LicenseInfo;

                    LoggedIn?.Invoke(licenseInfo.UserName, licenseInfo);

                    _authorized = true;

                    if (_enablePeriodicCheck == true) EnablePeriodicCheck();

                    return OperationResult<ILicenseInfo>.SuccessResult(licenseInfo);
                }

                var licenseDto = status.LicenseInfo;
                LoggedIn?.Invoke(licenseDto?.UserName ?? string.Empty, licenseDto);

                _authorized = false;

                return OperationResult<ILicenseInfo>.FailureResult("UserInfo_Login_NoLicense");
                
            } catch (Exception ex) {
                Logger.LogException(ex, "Unexpected error occurred while user was trying to login: {0}");

                LoggedOut?.Invoke();

                _authorized = false;

                return OperationResult<ILicenseInfo>.FailureResult("UserInfo_Login_Error");
            }
        }

        public void LogOut() {
            _licenseManager.SignOut();
            LoggedOut?.Invoke();
            _authorized = false;
        }

        private void EnablePeriodicCheck() {
            // Created and wired once, so repeated successes never attach a second handler.
            if (_timer == null) {
                _timer = new Timer(_timerInterval);

                _timer.Elapsed += (sender, e) => DoPeriodCheck();
            }

            if (_timer.Enabled == false) _timer.Start();
        }

        private void DisablePeriodicCheck() {
            _timer.Stop();
        }

        /// <summary>
        /// Called on a thread-pool thread by the timer, so events it raises arrive off the UI
        /// thread. A check at 23:50 schedules 09:00 next day; the first tick after that rechecks.
        /// </summary>
        private void DoPeriodCheck() {
            //Trigger new check if now is the next scheduled time and the user is authorized to use IxleRex.
            if ((_nextCheck < DateTime.Now) && _authorized == true) {
                GetUserLicense();
                // A later successful GetUserLicense restarts the same timer.
                if (_authorized == false) DisablePeriodicCheck();
            }
        }

        private void UpdateNextCheck(DateTime lastRun) {
            //default check time is 09:00 next day
            var nextRun = lastRun.AddDays(1);
            // 09:00 local time of the following day.
            _nextCheck = new DateTime(nextRun.Year, nextRun.Month, nextRun.Day, 9, 0, 0);
        }

        public void Dispose() {
            // The timer exists only once periodic checking has started.
            _timer?.Stop();
            _timer?.Dispose();
        }
    }
}
