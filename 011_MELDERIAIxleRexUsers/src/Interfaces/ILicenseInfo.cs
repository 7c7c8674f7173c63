/*
 * Read-only license details: user name, validity, optional expiration and a feedback text.
 */
using System;

namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface ILicenseInfo {
        string UserName { get; }
        bool IsValid { get; }
        DateTimeOffset? ExpirationDate { get; }
        string Feedback { get; }
    }
}
