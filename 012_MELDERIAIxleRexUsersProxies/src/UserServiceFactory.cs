/*
 * Builds a user service from a license manager configured with the addresses in Links, wrapped in
 * a LicenseManagerProxy, and passes UserService the customer address and the periodic-check flag.
 */
using MELDERIA.IxleRex.Users.Interfaces;
using License.DesktopLogin;

namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>Factory class for proxy objects</summary>
    public class UserServiceFactory : IUserServiceFactory
    {
        /// <summary>Proxy interface creator.</summary>
        public IUserService CreateUserService(bool enablePeriodicCheck)
        {
            // Each call builds a new license manager and proxy, and nothing is cached between
            // services.
            return new UserService(CreateLicenseManagerProxy(), enablePeriodicCheck, Links.CustomerWebUri);
        }

        private ILicenseManagerProxy CreateLicenseManagerProxy()
        {
            return new LicenseManagerProxy(CreateLicenseManager());
        }

        private ILicenseManager CreateLicenseManager()
        {
            return new LicenseManager(new LicenseManagerOptions
            {
                AuthenticationServiceUrl = Links.AuthenticationApiUri,
                AuthorizationServiceUrl = Links.AuthorizationApiUri,
                FrontEndUrl = Links.CustomerWebUri
            });
        }
    }
}
