// Stand-in for IdentityServer4 4.x (not served): JWTs signed with the signing key, and their validation.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using IdentityServer4.Configuration;
using IdentityServer4.Extensions;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace IdentityServer4.Configuration
{
    public class TokenIssuer
    {
        private readonly SigningKeyStore _keys;
        private readonly IHttpContextAccessor _accessor;
        private readonly IdentityServerOptions _options;

        public TokenIssuer(SigningKeyStore keys, IHttpContextAccessor accessor, IOptions<IdentityServerOptions> options)
        {
            _keys = keys;
            _accessor = accessor;
            _options = options.Value;
        }

        public string Issuer => _accessor.HttpContext.GetIdentityServerIssuerUri(_options);

        /// <summary>A signed JWT of the claims for the audiences, valid for lifetime seconds.</summary>
        public string CreateToken(IEnumerable<Claim> claims, IEnumerable<string> audiences, int lifetime, string type = "JWT")
        {
            var now = DateTime.UtcNow;
            var all = claims.Concat(audiences.Distinct().Select(p => new Claim("aud", p)))
                .Append(new Claim("jti", Guid.NewGuid().ToString("N")));
            var header = new JwtHeader(_keys.Credentials) { ["typ"] = type };
            var payload = new JwtPayload(Issuer, null, all, now, now.AddSeconds(lifetime), now);
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
        }
    }
}

namespace IdentityServer4.Validation
{
    /// <summary>Accepts the access tokens that this server signed, unexpired, from its issuer.</summary>
    public class TokenValidator : ITokenValidator
    {
        private readonly SigningKeyStore _keys;
        private readonly TokenIssuer _issuer;

        public TokenValidator(SigningKeyStore keys, TokenIssuer issuer)
        {
            _keys = keys;
            _issuer = issuer;
        }

        public async Task<TokenValidationResult> ValidateAccessTokenAsync(string token, string expectedScope = null)
        {
            // Only a JWT signed with the store's key passes here; a reference token, which
            // IdentityServer4 looks up in its persisted grant store, always comes back as
            // invalid_token.
            var result = await new JsonWebTokenHandler { MapInboundClaims = false }.ValidateTokenAsync(token, new TokenValidationParameters
            {
                ValidIssuer = _issuer.Issuer,
                ValidateAudience = false,
                IssuerSigningKey = _keys.Key
            });
            if (!result.IsValid)
            {
                return new TokenValidationResult { IsError = true, Error = "invalid_token" };
            }

            var claims = result.ClaimsIdentity.Claims.ToList();
            if (expectedScope != null && !claims.Any(p => p.Type == "scope" && p.Value == expectedScope))
            {
                return new TokenValidationResult { IsError = true, Error = "insufficient_scope" };
            }

            return new TokenValidationResult { Claims = claims };
        }
    }
}
