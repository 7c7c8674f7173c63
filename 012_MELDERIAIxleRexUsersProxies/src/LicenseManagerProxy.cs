using MELDERIA.IxleRex.Users.Interfaces;
using License.DesktopLogin;
using License.DesktopLogin.PublicException;
using System;
using System.Security.Cryptography;
using System.Windows;

namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>Proxy class for license manager which responds to users' actions.</summary>
    internal class LicenseManagerProxy : ILicenseManagerProxy
    {
        private readonly ILicenseManager _licenseManager;

        public LicenseManagerProxy(ILicenseManager licenseManager)
        {
            _licenseManager = licenseManager;
        }

        /// <summary>Gets the license of the current user for a specific feature.</summary>
        public ILicenseStatus UserHasLicense(string scope, string feature, bool forceInteractiveLogin, Window parentWindow)
        {
            try
            {
                // A cancelled sign-in comes back as a status object rather than an exception, so
                // callers test LoginCancelled.
                return new LicenseStatusProxy(_licenseManager.GetLicenseStatus(scope, feature, forceInteractiveLogin, parentWindow));
            }
            catch (UserCancelledException)
            {
                return LicenseStatusProxy.Cancelled();
            }
            catch (CryptographicException)
            {
                // The cache may be corrupted; sign out and try again
                _licenseManager.SignOut();
                var status = _licenseManager.GetLicenseStatus(scope, feature, forceInteractiveLogin, parentWindow);
                return new LicenseStatusProxy(status);
            }
        }

        /// <summary>
        /// Same handling as the Window overload, for callers that only have a native window handle.
        /// </summary>
        public ILicenseStatus UserHasLicense(string scope, string feature, bool forceInteractiveLogin, nint parentWindow)
        {
            try
            {
                var status = _licenseManager.GetLicenseStatus(scope, feature, forceInteractiveLogin, parentWindow);
                return new LicenseStatusProxy(status);
            }
            catch (UserCancelledException)
            {
                return LicenseStatusProxy.Cancelled();
            }
            catch (CryptographicException)
            {
                // The cache may be corrupted; sign out and try again
                _licenseManager.SignOut();
                // Runs after SignOut cleared the cache, so the user may be asked to sign in again.
                var status = _licenseManager.GetLicenseStatus(scope, feature, forceInteractiveLogin, parentWindow);
                return new LicenseStatusProxy(status);
            }
        }

        /// <summary>Signs the user out.</summary>
        public void SignOut()
        {
            _licenseManager.SignOut();
        }
    }

}
