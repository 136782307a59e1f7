/*
 * Sends refresh and revocation requests to the OpenId Connect provider through IdentityModel's
 * HttpClient extensions, using the "tokenClient" client from IHttpClientFactory. Both calls first
 * resolve the scheme's OpenIdConnectOptions and discovery configuration. They take the client id
 * and secret from the options and the endpoint address from the configuration. Responses are
 * returned as they are, and callers check IsError.
 */
using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.AutomaticTokenManagement
{
    /// <summary>
    /// Calls the token endpoint of the OpenId Connect scheme (AutomaticTokenManagementOptions.Scheme,
    /// or the default challenge scheme) with that scheme's client credentials.
    /// </summary>
    public class TokenEndpointService
    {
        private readonly AutomaticTokenManagementOptions _managementOptions;
        private readonly IOptionsMonitor<OpenIdConnectOptions> _oidcOptions;
        private readonly IAuthenticationSchemeProvider _schemeProvider;
        private readonly IHttpClientFactory _httpClientFactory;

        public TokenEndpointService(
            IOptions<AutomaticTokenManagementOptions> managementOptions,
            IOptionsMonitor<OpenIdConnectOptions> oidcOptions,
            IAuthenticationSchemeProvider schemeProvider,
            IHttpClientFactory httpClientFactory)
        {
            _managementOptions = managementOptions.Value;
            _oidcOptions = oidcOptions;
            _schemeProvider = schemeProvider;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<TokenResponse> RefreshTokenAsync(string refreshToken)
        {
            var (options, configuration) = await GetOpenIdConnectSettingsAsync();

            return await _httpClientFactory.CreateClient("tokenClient").RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                Address = configuration.TokenEndpoint,
                ClientId = options.ClientId,
                ClientSecret = options.ClientSecret,
                RefreshToken = refreshToken
            });
        }

        public async Task<TokenRevocationResponse> RevokeTokenAsync(string refreshToken)
        {
            var (options, configuration) = await GetOpenIdConnectSettingsAsync();

            // The token is named as a refresh token through TokenTypeHint. The address comes from
            // the discovery document's revocation_endpoint entry.
            return await _httpClientFactory.CreateClient("tokenClient").RevokeTokenAsync(new TokenRevocationRequest
            {
                Address = configuration.AdditionalData["revocation_endpoint"].ToString(),
                ClientId = options.ClientId,
                ClientSecret = options.ClientSecret,
                Token = refreshToken,
                TokenTypeHint = "refresh_token"
            });
        }

        private async Task<(OpenIdConnectOptions, Microsoft.IdentityModel.Protocols.OpenIdConnect.OpenIdConnectConfiguration)> GetOpenIdConnectSettingsAsync()
        {
            // An empty Scheme falls back to the default challenge scheme's name, whose OpenId
            // Connect options are then used.
            var schemeName = _managementOptions.Scheme;
            if (string.IsNullOrEmpty(schemeName))
            {
                schemeName = (await _schemeProvider.GetDefaultChallengeSchemeAsync())?.Name;
            }

            var options = _oidcOptions.Get(schemeName);
            // Options that already hold a Configuration are used directly. Otherwise the
            // configuration manager supplies it, without a cancellation token.
            var configuration = options.Configuration ?? await options.ConfigurationManager.GetConfigurationAsync(default);

            return (options, configuration);
        }
    }
}
