/*
 * Wraps an authentication result from the login library as an IAuthenticationResult. The token,
 * expiry, validity, user name and internal id are copied once at construction and cannot change
 * afterwards. A separate cancelled result carries no token data and sets only IsCancelled.
 */
using MELDERIA.IxleRex.Users.Interfaces;
using License.DesktopLogin.DataModel;
using System;

namespace MELDERIA.IxleRex.Users.Proxies
{
    /// <summary>Proxy class for AuthenticationResult</summary>
    internal class AuthenticationResultProxy : IAuthenticationResult
    {
        /// <summary>
        /// Used only by CancelledResult, so every other property keeps its default: null strings, a
        /// zero id and false validity.
        /// </summary>
        private AuthenticationResultProxy()
        {
        }

        public AuthenticationResultProxy(AuthenticationResult authenticationResult)
        {
            AccessToken = authenticationResult.AccessToken;
            AccessTokenExpireUtc = authenticationResult.AccessTokenExpireUtc;
            IsAccessTokenValid = authenticationResult.IsAccessTokenValid;
            UserName = authenticationResult.UserName;
            InternalUserId = authenticationResult.InternalUserId;
        }

        /// <summary>Gets the access token</summary>
        public string AccessToken { get; }

        public DateTime AccessTokenExpireUtc { get; }

        public bool IsAccessTokenValid { get; }

        public string UserName { get; }

        public int InternalUserId { get; }
        public bool IsCancelled { get; private set; }

        internal static AuthenticationResultProxy CancelledResult()
        {
            return new AuthenticationResultProxy() { IsCancelled = true };
        }
    }
}
