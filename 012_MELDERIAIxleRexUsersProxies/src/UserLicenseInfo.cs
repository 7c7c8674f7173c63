using MELDERIA.IxleRex.Users.Interfaces;
using System;
using License.DesktopLogin.DataModel;

namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>Proxy class for license info</summary>
    public class UserLicenseInfo : ILicenseInfo
    {
        /// <summary>
        /// Initializes new proxy instance.
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="isValid">Valid license flag.</param>
        /// <param name="expirationDate">Validity end date</param>
        /// <param name="feedback">Additional feedback from license manager</param>
        public UserLicenseInfo(string userName, bool isValid, DateTimeOffset? expirationDate, string feedback)
        {
            UserName = userName;
            IsValid = isValid;
            // Null means the license info carries no expiry date.
            ExpirationDate = expirationDate;
            Feedback = feedback;
        }

        /// <summary>
        /// The license manager gives no feedback text, so Feedback is an empty string rather than
        /// null here.
        /// </summary>
        internal UserLicenseInfo(LicenseInfo licenseInfo) : this(licenseInfo.UserName, licenseInfo.IsValid, licenseInfo.ExpireDate, string.Empty)
        {
        }

        /// <summary>Gets user name</summary>
        public string UserName { get; }

        /// <summary>Gets if license is valid.</summary>
        public bool IsValid { get; }

        /// <summary>Gets the ExpirationDate.</summary>
        public DateTimeOffset? ExpirationDate { get; }

        /// <summary>Gets the Feedback.</summary>
        public string Feedback { get; }
    }
}
