// Stand-in for IdentityServer4 4.x (not served): the request and grant validation contracts that the host implements.
using System.Collections.Specialized;
using System.Security.Claims;
using IdentityServer4.Models;

namespace IdentityServer4.Validation
{
    public class ValidatedRequest
    {
        /// <summary>The request's parameters as they came.</summary>
        public NameValueCollection Raw { get; set; } = new NameValueCollection();
        public Client Client { get; set; }
        /// <summary>The client the token is issued for (the authenticated client unless it impersonates another).</summary>
        public string ClientId { get; set; }
        public ICollection<Claim> ClientClaims { get; set; } = new List<Claim>();
        public ClaimsPrincipal Subject { get; set; }
    }

    public class ValidatedTokenRequest : ValidatedRequest
    {
        public string GrantType { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>The scopes a request asked for and the resources they name.</summary>
    public class ResourceValidationResult
    {
        public Resources Resources { get; set; } = new Resources();
        /// <summary>The scope values as requested, offline_access included.</summary>
        public ICollection<string> RawScopeValues { get; set; } = new List<string>();
    }

    public class GrantValidationResult
    {
        public GrantValidationResult(TokenRequestErrors error, string errorDescription = null)
        {
            IsError = true;
            Error = error switch
            {
                TokenRequestErrors.InvalidRequest => "invalid_request",
                TokenRequestErrors.InvalidClient => "invalid_client",
                TokenRequestErrors.UnauthorizedClient => "unauthorized_client",
                TokenRequestErrors.UnsupportedGrantType => "unsupported_grant_type",
                TokenRequestErrors.InvalidScope => "invalid_scope",
                _ => "invalid_grant"
            };
            ErrorDescription = errorDescription;
        }

        /// <summary>
        /// A granted subject: its principal holds sub, amr, idp and auth_time, then the given claims.
        /// </summary>
        public GrantValidationResult(string subject, string authenticationMethod, IEnumerable<Claim> claims = null, string identityProvider = "local")
        {
            var identity = new ClaimsIdentity("IdentityServer4", "name", "role");
            identity.AddClaim(new Claim("sub", subject));
            identity.AddClaim(new Claim("amr", authenticationMethod));
            identity.AddClaim(new Claim("idp", identityProvider));
            identity.AddClaim(new Claim("auth_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64));
            if (claims != null)
            {
                // Claims of the four types set above are dropped here, while IdentityServer4 adds
                // all given claims and removes only exact duplicates, so a second amr value would
                // survive there but not here.
                identity.AddClaims(claims.Where(p => p.Type is not ("sub" or "amr" or "idp" or "auth_time")));
            }
            Subject = new ClaimsPrincipal(identity);
        }

        public bool IsError { get; }
        public string Error { get; }
        public string ErrorDescription { get; }
        public ClaimsPrincipal Subject { get; }
    }

    public class ResourceOwnerPasswordValidationContext
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public ValidatedTokenRequest Request { get; set; }
        /// <summary>Refused unless the validator grants.</summary>
        public GrantValidationResult Result { get; set; } = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
    }

    public class ExtensionGrantValidationContext
    {
        public ValidatedTokenRequest Request { get; set; }
        /// <summary>Refused unless the validator grants.</summary>
        public GrantValidationResult Result { get; set; } = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
    }

    public interface IResourceOwnerPasswordValidator
    {
        Task ValidateAsync(ResourceOwnerPasswordValidationContext context);
    }

    public interface IExtensionGrantValidator
    {
        Task ValidateAsync(ExtensionGrantValidationContext context);

        string GrantType { get; }
    }

    public class TokenValidationResult
    {
        public bool IsError { get; set; }
        public string Error { get; set; }
        public IEnumerable<Claim> Claims { get; set; } = Enumerable.Empty<Claim>();
    }

    public interface ITokenValidator
    {
        Task<TokenValidationResult> ValidateAccessTokenAsync(string token, string expectedScope = null);
    }
}
