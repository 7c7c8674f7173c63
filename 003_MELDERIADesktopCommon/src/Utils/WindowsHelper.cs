using System.Runtime.InteropServices;
using System.Security.Claims;
using System.Security.Principal;

namespace MELDERIA.Desktop.Common.Utils;

public class WindowsIEHelper
{
    [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool InternetSetOption(int internet, int settingCode, nint optionPointer, int size);

    /// <summary>
    ///     Steht die Option 3, kann der Persist Schalter verwendet werden.
    /// </summary>
    /// <remarks>
    ///     http://support.microsoft.com/kb/278473/de
    /// </remarks>
    public static bool SupressCookiePersist() =>
        SetOption(81, 3);

    /// <summary>
    ///     Cookies für aktuelle Session beenden. Für die hier angegbene Option werden kein Wert übergeben.
    /// </summary>
    /// <remarks>
    ///     http://support.microsoft.com/kb/278473/de
    /// </remarks>
    public static bool EndBrowserSession() =>
        SetOption(42, null);

    /// <summary>
    /// Passes an int-sized buffer holding the value, or a null pointer and size 0 when no value is
    /// given, and returns the WinINet result.
    /// </summary>
    public static bool SetOption(int settingCode, int? option)
    {
        nint ptrOption = IntPtr.Zero;
        int iSize = 0;
        if (option.HasValue)
        {
            // The buffer is unmanaged memory so the pointer stays valid during the native call.
            iSize = sizeof(int);
            ptrOption = Marshal.AllocCoTaskMem(iSize);
            Marshal.WriteInt32(ptrOption, option.Value);
        }

        bool retval = InternetSetOption(0, settingCode, ptrOption, iSize);
        // Freed only after the call returns; when no value was given nothing was allocated, so
        // nothing is freed.
        if (ptrOption != IntPtr.Zero)
        {
            Marshal.FreeCoTaskMem(ptrOption);
        }
        return retval;
    }
}

public static class WindowsUserHelper
{
    public static bool HasAdminRights()
    {
        // Admin membership is read from the identity's claims, matching a claim whose value
        // contains the built-in Administrators SID.
        IEnumerable<Claim>? userClaims = new WindowsPrincipal(WindowsIdentity.GetCurrent()).UserClaims;
        var sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
        Claim? adminsClaim = userClaims.FirstOrDefault(p => p.Value.Contains(sid.Value));
        return adminsClaim != null;
    }

    /// <summary>
    /// A missing SessionName counts as not Citrix; the check ignores case and only tests the
    /// prefix.
    /// </summary>
    public static bool IsRunningOnCitrix()
    {
        // Überprüft, ob der Benutzer auf einem Citrix System ist
        return (Environment.GetEnvironmentVariable("SessionName") ?? string.Empty).ToUpper().StartsWith("ICA");
    }
}
