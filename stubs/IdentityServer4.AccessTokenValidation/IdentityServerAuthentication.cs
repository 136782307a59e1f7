// Stand-in for IdentityServer4.AccessTokenValidation (not served here). The caller
// (AddIdentityServerAuthentication) registers a JWT bearer scheme "<scheme>IdentityServerAuthenticationJwt"
// and an introspection scheme "<scheme>IdentityServerAuthenticationIntrospection"; the options below
// configure both, and the handler sends each token to the one that can read it.
using System;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using IdentityModel.AspNetCore.OAuth2Introspection;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace IdentityServer4.AccessTokenValidation
{
    public class IdentityServerAuthenticationOptions : AuthenticationSchemeOptions
    {
        /// <summary>Base address of the token issuer.</summary>
        public string Authority { get; set; }

        /// <summary>Audience of JWTs, and client id towards the introspection endpoint.</summary>
        public string ApiName { get; set; }

        /// <summary>Secret towards the introspection endpoint.</summary>
        public string ApiSecret { get; set; }

        public bool RequireHttpsMetadata { get; set; } = true;
    }

    /// <summary>
    /// Copies the scheme's IdentityServerAuthenticationOptions onto its JWT and introspection schemes.
    /// </summary>
    public class ConfigureInternalOptions : IConfigureNamedOptions<JwtBearerOptions>, IConfigureNamedOptions<OAuth2IntrospectionOptions>
    {
        private readonly IdentityServerAuthenticationOptions _options;
        private readonly string _scheme;

        public ConfigureInternalOptions(IdentityServerAuthenticationOptions options, string scheme)
        {
            _options = options;
            _scheme = scheme;
        }

        public void Configure(string name, JwtBearerOptions options)
        {
            if (name != _scheme + "IdentityServerAuthenticationJwt" || string.IsNullOrEmpty(_options.Authority))
            {
                return;
            }
            options.Authority = _options.Authority;
            options.Audience = _options.ApiName;
            options.RequireHttpsMetadata = _options.RequireHttpsMetadata;
        }

        public void Configure(string name, OAuth2IntrospectionOptions options)
        {
            if (name != _scheme + "IdentityServerAuthenticationIntrospection" || string.IsNullOrEmpty(_options.Authority))
            {
                return;
            }
            options.Authority = _options.Authority;
            options.ClientId = _options.ApiName;
            options.ClientSecret = _options.ApiSecret;
        }

        public void Configure(JwtBearerOptions options)
        {
        }

        public void Configure(OAuth2IntrospectionOptions options)
        {
        }
    }

    /// <summary>
    /// Reads the bearer token: a JWT (three dot-separated parts) is validated by the JWT scheme,
    /// any other token by introspection. No bearer token means no result.
    /// </summary>
    public class IdentityServerAuthenticationHandler : AuthenticationHandler<IdentityServerAuthenticationOptions>
    {
        public IdentityServerAuthenticationHandler(IOptionsMonitor<IdentityServerAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string authorization = Request.Headers.Authorization;
            if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticateResult.NoResult();
            }

            var token = authorization.Substring("Bearer ".Length).Trim();
            var scheme = token.Split('.').Length == 3
                ? Scheme.Name + "IdentityServerAuthenticationJwt"
                : Scheme.Name + "IdentityServerAuthenticationIntrospection";

            var result = await Context.AuthenticateAsync(scheme);
            if (result.Succeeded)
            {
                return AuthenticateResult.Success(new AuthenticationTicket(result.Principal, result.Properties, Scheme.Name));
            }
            return result.None ? AuthenticateResult.NoResult() : AuthenticateResult.Fail(result.Failure);
        }
    }
}
