/*
 * Keeps the OpenId Connect tokens saved in the auth cookie fresh. On each principal validation it
 * reads the saved refresh_token and expires_at. Once the access token is within
 * RefreshBeforeExpiration of expiry, it asks TokenEndpointService for new tokens and writes them
 * back. On sign-out, when RevokeRefreshTokenOnSignout is set, the refresh token is sent for
 * revocation. Failures of either call are only logged, so the request carries on with the old
 * cookie.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.AutomaticTokenManagement
{
    /// <summary>
    /// Cookie events that renew the saved access token shortly before it expires (using the saved
    /// refresh token) and revoke the refresh token when the user signs out.
    /// </summary>
    public class AutomaticTokenManagementCookieEvents : CookieAuthenticationEvents
    {
        private readonly TokenEndpointService _service;
        private readonly AutomaticTokenManagementOptions _options;
        private readonly ISession<AutomaticTokenManagementCookieEvents> _logger;

        public AutomaticTokenManagementCookieEvents(
            TokenEndpointService service,
            IOptions<AutomaticTokenManagementOptions> options,
            ISession<AutomaticTokenManagementCookieEvents> logger)
        {
            _service = service;
            _options = options.Value;
            _logger = logger;
        }

        public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
        {
            var tokens = context.Properties.GetTokens().ToList();
            var refreshToken = tokens.FirstOrDefault(p => p.Name == "refresh_token")?.Value;
            var expiresAt = tokens.FirstOrDefault(p => p.Name == "expires_at")?.Value;

            // Without a refresh token or an expiry there is nothing to renew.
            if (string.IsNullOrEmpty(refreshToken) || string.IsNullOrEmpty(expiresAt))
            {
                return;
            }

            // Example: with RefreshBeforeExpiration of 60 s and 5 minutes left, the check returns
            // without refreshing. With 30 s left, or the time already past, it refreshes.
            var expires = DateTimeOffset.Parse(expiresAt, CultureInfo.InvariantCulture);
            if (expires - DateTimeOffset.UtcNow > _options.RefreshBeforeExpiration)
            {
                return;
            }

            var response = await _service.RefreshTokenAsync(refreshToken);
            if (response.IsError)
            {
                _logger.LogWarning("Error refreshing token: {0}", response.Error);
                return;
            }

            context.Properties.UpdateTokenValue("access_token", response.AccessToken);
            context.Properties.UpdateTokenValue("refresh_token", response.RefreshToken);
            // The new expiry is counted from now using the response's lifetime in seconds
            // (ExpiresIn 3600 gives one hour ahead). It is stored as a round-trip "o" string,
            // which the invariant-culture parse above reads back.
            context.Properties.UpdateTokenValue("expires_at",
                DateTimeOffset.UtcNow.AddSeconds(response.ExpiresIn).ToString("o", CultureInfo.InvariantCulture));

            // Writes the cookie again with the new tokens.
            context.ShouldRenew = true;
        }

        public override async Task SigningOut(CookieSigningOutContext context)
        {
            if (!_options.RevokeRefreshTokenOnSignout)
            {
                return;
            }

            // Authenticating the request again with the default scheme gives the current ticket,
            // whose properties hold the saved refresh token.
            var result = await context.HttpContext.AuthenticateAsync();
            var refreshToken = result.Properties?.GetTokenValue("refresh_token");
            if (string.IsNullOrEmpty(refreshToken))
            {
                return;
            }

            var response = await _service.RevokeTokenAsync(refreshToken);
            if (response.IsError)
            {
                _logger.LogWarning("Error revoking refresh token: {0}", response.Error);
            }
        }
    }
}
