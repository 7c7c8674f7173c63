/*
 * License backend contract: sign out, or check that the user holds a license for a scope and
 * feature, optionally forcing interactive login over a parent window given as handle or WPF
 * Window.
 */
using MELDERIA.IxleRex.Users.Interfaces;
using System;
using System.Windows;

namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface ILicenseManagerProxy {
        void SignOut();

        ILicenseStatus UserHasLicense(string scope, string feature, bool forceInteractiveLogin, IntPtr parentWindow);

        ILicenseStatus UserHasLicense(string scope, string feature, bool forceInteractiveLogin, Window parentWindow);
    }
}
