/*
 * Holds the fixed service addresses that the factory hands to the license manager and the user
 * service.
 */
namespace MELDERIA.IxleRex.Users.Proxies
{
    internal class Links
    {
        internal static string CustomerWebUri => "https://account.vendor-portal.example/";
        internal static string AuthenticationApiUri => "https://authentication.vendor-portal.example/";
        internal static string AuthorizationApiUri => "https://authorization.vendor-portal.example/";
    }
}
