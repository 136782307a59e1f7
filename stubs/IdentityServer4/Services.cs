// Stand-in for IdentityServer4 4.x (not served): the services and stores that the host implements or extends.
using System.Security.Claims;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;

namespace IdentityServer4.Stores
{
    public interface IClientStore
    {
        Task<Client> FindClientByIdAsync(string clientId);
    }
}

namespace IdentityServer4.Services
{
    public interface IProfileService
    {
        Task GetProfileDataAsync(ProfileDataRequestContext context);

        Task IsActiveAsync(IsActiveContext context);
    }

    public interface ICorsPolicyService
    {
        Task<bool> IsOriginAllowedAsync(string origin);
    }

    public interface IClaimsService
    {
        Task<IEnumerable<Claim>> GetIdentityTokenClaimsAsync(ClaimsPrincipal subject, ResourceValidationResult resources, bool includeAllIdentityClaims, ValidatedRequest request);

        Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, ResourceValidationResult resourceResult, ValidatedRequest request);
    }

    /// <summary>
    /// Puts the subject's standard claims and the profile service's claims into the tokens.
    /// </summary>
    public class DefaultClaimsService : IClaimsService
    {
        /// <summary>Claim types that the protocol sets itself and a profile may not issue.</summary>
        static readonly string[] ProtocolClaimTypes =
        {
            "at_hash", "aud", "azp", "c_hash", "client_id", "exp", "iat", "iss", "jti", "nonce", "nbf",
            "sid", "scope", "sub", "auth_time", "idp", "amr", "acr"
        };

        protected readonly ILogger Logger;
        protected readonly IProfileService Profile;

        public DefaultClaimsService(IProfileService profile, ILogger<DefaultClaimsService> logger)
        {
            Logger = logger;
            Profile = profile;
        }

        public virtual async Task<IEnumerable<Claim>> GetIdentityTokenClaimsAsync(ClaimsPrincipal subject, ResourceValidationResult resources, bool includeAllIdentityClaims, ValidatedRequest request)
        {
            var outputClaims = GetStandardSubjectClaims(subject).Concat(GetOptionalClaims(subject)).ToList();

            if (includeAllIdentityClaims || request.Client.AlwaysIncludeUserClaimsInIdToken)
            {
                var claimTypes = FilterRequestedClaimTypes(resources.Resources.IdentityResources.SelectMany(p => p.UserClaims)).Distinct();
                var context = new ProfileDataRequestContext(subject, request.Client, IdentityServerConstants.ProfileDataCallers.ClaimsProviderIdentityToken, claimTypes)
                {
                    RequestedResources = resources,
                    ValidatedRequest = request
                };
                await Profile.GetProfileDataAsync(context);
                outputClaims.AddRange(FilterProtocolClaims(context.IssuedClaims));
            }

            return outputClaims;
        }

        /// <summary>
        /// Unlike the library's service, this stub never adds the client's own claims. The library
        /// adds request.Client.Claims, prefixed with ClientClaimsPrefix, when there is no subject
        /// or AlwaysSendClientClaims is set.
        /// </summary>
        public virtual async Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, ResourceValidationResult resourceResult, ValidatedRequest request)
        {
            var outputClaims = new List<Claim> { new Claim("client_id", request.ClientId) };
            outputClaims.AddRange(resourceResult.RawScopeValues.Select(p => new Claim("scope", p)));
            if (subject == null)
            {
                return outputClaims;
            }

            outputClaims.AddRange(GetStandardSubjectClaims(subject));
            outputClaims.AddRange(GetOptionalClaims(subject));
            var claimTypes = resourceResult.Resources.ApiResources.SelectMany(p => p.UserClaims)
                .Concat(resourceResult.Resources.ApiScopes.SelectMany(p => p.UserClaims));
            var context = new ProfileDataRequestContext(subject, request.Client, IdentityServerConstants.ProfileDataCallers.ClaimsProviderAccessToken, FilterRequestedClaimTypes(claimTypes).Distinct())
            {
                RequestedResources = resourceResult,
                ValidatedRequest = request
            };
            await Profile.GetProfileDataAsync(context);
            outputClaims.AddRange(FilterProtocolClaims(context.IssuedClaims));

            return outputClaims;
        }

        protected virtual IEnumerable<Claim> GetStandardSubjectClaims(ClaimsPrincipal subject) =>
            subject.Claims.Where(p => p.Type is "sub" or "auth_time" or "idp" or "amr");

        protected virtual IEnumerable<Claim> GetOptionalClaims(ClaimsPrincipal subject) =>
            subject.Claims.Where(p => p.Type == "acr");

        protected virtual IEnumerable<string> FilterRequestedClaimTypes(IEnumerable<string> claimTypes) =>
            claimTypes.Where(p => !ProtocolClaimTypes.Contains(p));

        protected virtual IEnumerable<Claim> FilterProtocolClaims(IEnumerable<Claim> claims)
        {
            var filtered = claims.Where(p => ProtocolClaimTypes.Contains(p.Type)).ToList();
            if (filtered.Any())
            {
                Logger.LogDebug("Claim types from profile service that were filtered: {claimTypes}", filtered.Select(p => p.Type));
            }

            return claims.Except(filtered);
        }
    }
}
