/*
 * Read-only view of an authentication outcome: access token with UTC expiry, user identity,
 * validity and cancellation.
 */
using System;

namespace MELDERIA.IxleRex.Users.Interfaces {
    public interface IAuthenticationResult {
        string AccessToken { get; }
        DateTime AccessTokenExpireUtc { get; }
        int InternalUserId { get; }
        bool IsAccessTokenValid { get; }
        string UserName { get; }
        bool IsCancelled { get; }
    }
}
