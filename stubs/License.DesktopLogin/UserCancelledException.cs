// Stand-in for the licence library (License.DesktopLogin): thrown when the user cancels the sign-in.
namespace License.DesktopLogin.PublicException;

public class UserCancelledException : Exception
{
}
