/*
 * Creates user services, choosing whether each runs the periodic license recheck.
 */
using MELDERIA.IxleRex.Users.Interfaces;

namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface IUserServiceFactory {
        IUserService CreateUserService(bool enablePeriodicCheck);
    }
}
