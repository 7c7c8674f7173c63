/*
 * User session contract: fetch the current user's license, log out, and raise LoggedIn with user
 * name and license, or LoggedOut, as the session changes.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.IxleRex.Users.Interfaces;
using System;
using System.Windows.Controls;

namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface IUserService {
        string ManageAccountUrl { get; }
        event Action<string, ILicenseInfo> LoggedIn;
        event Action LoggedOut;

        IOperationResult<ILicenseInfo> GetUserLicense();
        void LogOut();
    }
}
