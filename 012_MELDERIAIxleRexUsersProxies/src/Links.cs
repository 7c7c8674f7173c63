namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>
    /// All three service addresses used by the license manager are kept here; UserServiceFactory
    /// reads every one of them.
    /// </summary>
    internal class Links
    {
        internal static string CustomerWebUri => Server("https://account.vendor-portal.example") + "/";
        internal static string AuthenticationApiUri => Server("https://authentication.vendor-portal.example") + "/";
        internal static string AuthorizationApiUri => Server("https://authorization.vendor-portal.example") + "/";

        // The environment variable IXLEREX_SERVER (scheme://host[:port]) replaces the host, e.g. to reach a local server.
        private static string Server(string defaultHost)
        {
            var server = System.Environment.GetEnvironmentVariable("IXLEREX_SERVER");
            return string.IsNullOrEmpty(server) ? defaultHost : server.TrimEnd('/');
        }
    }
}
