using MELDERIA.IxleRex.Users.Interfaces;
using MELDERIA.IxleRex.Users.Proxies;
using Xunit;

namespace MELDERIA.IxleRex.Tests.Users;

// The user service is built as the add-in builds it, over the licence stand-in, which refuses everyone.
public class UserServiceTests
{
    // The licence proxies declare System.Windows.Window overloads, so their types can't load without WPF (Mono).
    public sealed class NeedsWpfFactAttribute : FactAttribute
    {
        public NeedsWpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "WPF (PresentationFramework) is not available in this runtime";
        }
    }

    [NeedsWpfFact]
    public void GetUserLicense_BehindTheRefusingLicenceManager_ReportsNoLicence()
    {
        var service = new UserServiceFactory().CreateUserService(false);
        string signedInName = null;
        ILicenseInfo signedInLicence = null;
        service.LoggedIn += (name, licence) => (signedInName, signedInLicence) = (name, licence);

        var result = service.GetUserLicense();

        Assert.False(result.IsSuccess);
        Assert.Equal("UserInfo_Login_NoLicense", result.FailureMessage);
        Assert.Null(result.Result);
        Assert.Equal(string.Empty, signedInName);
        Assert.Null(signedInLicence);
    }

    [NeedsWpfFact]
    public void LogOut_SignsOutAndReportsIt()
    {
        var service = new UserServiceFactory().CreateUserService(false);
        var loggedOut = false;
        service.LoggedOut += () => loggedOut = true;

        service.LogOut();

        Assert.True(loggedOut);
        Assert.False(service.GetUserLicense().IsSuccess);
    }
}
