/*
 * Outcome of a license check: validity, expiry, cancelled login and the license details behind it.
 */
namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface ILicenseStatus {
        bool IsPastExpirationDate { get; }
        ILicenseInfo LicenseInfo { get; }
        bool Valid { get; }

        bool LoginCancelled { get; }
    }
}
