// Stand-in for the licence library (License.DesktopLogin): a licence manager that always refuses.
using License.DesktopLogin.DataModel;
using System.Windows;

namespace License.DesktopLogin;

public interface ILicenseManager
{
    LicenseStatus GetLicenseStatus(string scope, string feature, bool forceInteractiveLogin, Window parent);

    LicenseStatus GetLicenseStatus(string scope, string feature, bool forceInteractiveLogin, IntPtr parent);

    void SignOut();
}

public class LicenseManagerOptions
{
    public string AuthenticationServiceUrl { get; set; }
    public string AuthorizationServiceUrl { get; set; }
    public string FrontEndUrl { get; set; }
}

public class LicenseManager : ILicenseManager
{
    // The service addresses are not contacted: this stand-in has no licence server behind it.
    public LicenseManager(LicenseManagerOptions options)
    {
    }

    // No sign-in can succeed here, so no user and no licence is ever found, whatever is asked.
    public LicenseStatus GetLicenseStatus(string scope, string feature, bool forceInteractiveLogin, Window parent) =>
        Refuse();

    public LicenseStatus GetLicenseStatus(string scope, string feature, bool forceInteractiveLogin, IntPtr parent) =>
        Refuse();

    public void SignOut()
    {
    }

    private static LicenseStatus Refuse() => new LicenseStatus { Valid = false, LicenseInfo = null, IsPastExpireDate = false };
}
