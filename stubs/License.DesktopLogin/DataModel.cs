// Stand-in for the licence library (License.DesktopLogin): the data the licence manager returns.
namespace License.DesktopLogin.DataModel;

public class LicenseStatus
{
    public bool Valid { get; set; }
    public LicenseInfo LicenseInfo { get; set; }
    public bool IsPastExpireDate { get; set; }
}

public class LicenseInfo
{
    public string UserName { get; set; }
    public bool IsValid { get; set; }
    public DateTimeOffset? ExpireDate { get; set; }
}

public class AuthenticationResult
{
    public string AccessToken { get; set; }
    public DateTime AccessTokenExpireUtc { get; set; }
    public bool IsAccessTokenValid { get; set; }
    public string UserName { get; set; }
    public int InternalUserId { get; set; }
}
