/*
 * Adapts a license status from the login library to ILicenseStatus and wraps its license info in a
 * UserLicenseInfo when present. It also offers a cancelled instance whose only set flag is
 * LoginCancelled.
 */
using MELDERIA.IxleRex.Users.Interfaces;
using License.DesktopLogin.DataModel;

namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>Proxy class for LicenseStatus</summary>
    internal class LicenseStatusProxy : ILicenseStatus
    {
        public LicenseStatusProxy(LicenseStatus status)
        {
            Valid = status.Valid;
            // A missing license info stays null instead of becoming an empty wrapper.
            LicenseInfo = status.LicenseInfo != null ? new UserLicenseInfo(status.LicenseInfo) : null;
            IsPastExpirationDate = status.IsPastExpireDate;
        }

        private LicenseStatusProxy()
        {
            LoginCancelled = true;
        }

        /// <summary>Returns if the result was valid.
        ///          User has no license if false</summary>
        public bool Valid { get; }

        public ILicenseInfo LicenseInfo { get; }

        public bool IsPastExpirationDate { get; }
        public bool LoginCancelled { get; }

        public static implicit operator bool(LicenseStatusProxy status)
        {
            // A null proxy converts to false, so callers can test a status directly in a
            // condition.
            return status?.Valid ?? false;
        }

        public static LicenseStatusProxy Cancelled()
        {
            return new LicenseStatusProxy();
        }
    }
}
