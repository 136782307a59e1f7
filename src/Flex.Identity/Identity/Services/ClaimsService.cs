/*
 * Builds access-token claims by overriding the base claims service. The client_id claim, optional
 * client claims and scope claims come first. Then come either subject-based claims from the
 * profile service or, when there is no subject, claims taken from the operator linked to the
 * client in the database. The subject-less path runs ApplyClientResourceOwnerClaims, which reads
 * the client's operator and profile through the injected database context. ClaimOptions flags
 * decide which profile, role, rights and admin-level claims it adds. Most of those additions are
 * skipped when a claim of the same type is already present.
 */
using Flex.EntityFrameworkCore;
using Flex.Identity.Options;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Flex.Identity.Services;

public class ClaimsService : DefaultClaimsService
{
    /// <summary>
    /// Profile service and logger go to the base class; the database context and claim options are
    /// used only by the subject-less path.
    /// </summary>
    public ClaimsService(
        IProfileService profile,
        ILogger<DefaultClaimsService> logger,
        DraravanFusionModel context,
        IOptions<ClaimOptions> claimOptions)
        : base(profile, logger)
    {
        _context = context;
        _claimOptions = claimOptions;
    }

    private readonly DraravanFusionModel _context;
    private readonly IOptions<ClaimOptions> _claimOptions;

    public override async Task<IEnumerable<Claim>>
        GetAccessTokenClaimsAsync(ClaimsPrincipal subject, ResourceValidationResult resourceResult,
            ValidatedRequest request)
    {
        Logger.LogDebug("Getting claims for access token for client: {clientId}", request.Client.ClientId);

        var outputClaims = new List<Claim>
        {
            new Claim("client_id", request.ClientId)
        };

        // A mismatch between the requested client ID and the authenticated client is only logged;
        // the client_id claim above still carries the requested ID.
        if (!string.Equals(request.ClientId, request.Client.ClientId))
        {
            Logger.LogDebug("Client {clientId} is impersonating {impersonatedClientId}",
                request.Client.ClientId, request.ClientId);
        }

        if (request.ClientClaims != null && request.ClientClaims.Any())
        {
            // Client claims are emitted only for subject-less requests or when the client always
            // sends them; a prefix such as "client_" turns type "tenant" into "client_tenant".
            if (subject == null || request.Client.AlwaysSendClientClaims)
            {
                foreach (var clientClaim in request.ClientClaims)
                {
                    var claimType = clientClaim.Type;

                    if (!string.IsNullOrWhiteSpace(request.Client.ClientClaimsPrefix))
                    {
                        claimType = request.Client.ClientClaimsPrefix + claimType;
                    }

                    outputClaims.Add(new Claim(claimType, clientClaim.Value, clientClaim.ValueType));
                }
            }
        }

        //Accessing the ScopeValues property will return a list that checks if the scope contains the 'offline_access' value to support the 3.1 "RefreshTokenExpiration" property.
        //So we need to check the RawScopeValues property.
        //https://github.com/IdentityServer/IdentityServer4/issues/4282
        //https://github.com/IdentityServer/IdentityServer4/issues/4867
        foreach (var scope in resourceResult.RawScopeValues.Where(p => p != "offline_access"))
        {
            outputClaims.Add(new Claim("scope", scope));
        }

        // if resource owner flow, no sub claim is present
        if (subject == null)
        {
            // Without a subject, no offline_access, subject, optional or resource claims are
            // added; identity comes from the client's linked operator instead.
            return await ApplyClientResourceOwnerClaims(outputClaims, request.ClientId);
        }

        // offline_access was filtered out of the raw scopes above and is re-added here only when
        // the validated resources grant offline access and a subject exists.
        if (resourceResult.Resources.OfflineAccess)
        {
            // include the offline access scope
            outputClaims.Add(new Claim("scope", IdentityServerConstants.StandardScopes.OfflineAccess));
        }

        // subject must be added after the client; otherwise the claim contains the clients subject ID
        Logger.LogDebug("Getting claims for access token for subject: {subject}", subject.GetSubjectId());
        outputClaims.AddRange(GetStandardSubjectClaims(subject));
        outputClaims.AddRange(GetOptionalClaims(subject));

        // fetch all resource claims
        var claimTypes = new List<string>();

        // User claim types are gathered from API resources and API scopes; duplicates remain until
        // Distinct is applied when the profile request context is built.
        foreach (var apiResource in resourceResult.Resources.ApiResources)
        {
            if (apiResource.UserClaims != null)
            {
                claimTypes.AddRange(apiResource.UserClaims);
            }
        }

        foreach (var scope in resourceResult.Resources.ApiScopes)
        {
            if (scope.UserClaims != null)
            {
                claimTypes.AddRange(scope.UserClaims);
            }
        }

        claimTypes = FilterRequestedClaimTypes(claimTypes).ToList();

        // add claims that are protocol specific (OIDC)
        var context = new ProfileDataRequestContext(
            subject,
            request.Client,
            IdentityServerConstants.ProfileDataCallers.ClaimsProviderAccessToken,
            claimTypes.Distinct())
        {
            RequestedResources = resourceResult,
            ValidatedRequest = request
        };

        // The profile service fills context.IssuedClaims from the requested claim types; those
        // pass through protocol-claim filtering before being appended.
        await Profile.GetProfileDataAsync(context);

        // Filter protocol specific claims (OIDC)
        var claims = FilterProtocolClaims(context.IssuedClaims);
        if (claims != null)
        {
            outputClaims.AddRange(claims);
        }


        return outputClaims;
    }


    /// <summary>
    /// Adds operator identity claims to the given collection in place and returns that same
    /// collection; the query follows the client row to its operator and the operator's profile
    /// without change tracking.
    /// </summary>
    private async Task<IEnumerable<Claim>> ApplyClientResourceOwnerClaims(ICollection<Claim> outputClaims, string clientId)
    {
        var user = await _context.FlexV2Clients
            .Where(p => p.ClientId == clientId)
            .Include(p => p.DRARAVANOperator)
            .ThenInclude(p => p.Profile)
            .Select(p => p.DRARAVANOperator)
            .AsNoTracking()
            .FirstOrDefaultAsync();

        // No matching client row, or a client without an operator, leaves the claims unchanged.
        if (user is null)
        {
            Logger.LogDebug("Client {clientId} has not been supplied a resource owner", clientId);

            return outputClaims;
        }

        Logger.LogDebug("Client {clientId} is impersonating {operatorKey}", clientId, user.UniqueKey);


        // sub is added only when no claim already has the operator's key as its value and no sub
        // claim exists yet.
        if (outputClaims.All(p => p.Value != user.UniqueKey.ToString()))
        {
            if (outputClaims.All(p => p.Type != "sub"))
            {
                outputClaims.Add(new Claim("sub", user.UniqueKey.ToString()));
            }
        }

        // The operator user name goes into name, or into preferred_username if name is already
        // taken; nothing is added when some claim already holds that value.
        if (outputClaims.All(p => p.Value != user.OperatorUserName))
        {
            if (outputClaims.All(p => p.Type != "name"))
            {
                outputClaims.Add(new Claim("name", user.OperatorUserName));
            }
            else if (outputClaims.All(p => p.Type != "preferred_username"))
            {
                outputClaims.Add(new Claim("preferred_username", user.OperatorUserName));
            }
        }

        if (outputClaims.All(p => p.Value != clientId))
        {
            outputClaims.Add(new Claim("flex:client", clientId));
        }

        var options = _claimOptions.Value;

        // Profile name and role claims need a non-empty profile name and IncludeProfile.
        if (!string.IsNullOrEmpty(user.OperatorProfileName))
        {
            if (options.IncludeProfile)
            {
                if (outputClaims.All(p => p.Type != "flex:profile"))
                {
                    outputClaims.Add(new Claim("flex:profile", user.OperatorProfileName));
                }
            }

            if (options.IncludeProfile)
            {
                if (outputClaims.All(p => p.Type != "role"))
                {
                    outputClaims.Add(new Claim("role", user.OperatorProfileName));
                }
            }

        }

        if (user.Profile is not null)
        {
            // Rights need both IncludeRights and IncludeProfile; the claim value is OperatorRights
            // run through Compress and then ToBase64.
            if (options.IncludeRights && options.IncludeProfile)
            {
                if (outputClaims.All(p => p.Type != "flex:rights"))
                {
                    outputClaims.Add(new Claim("flex:rights", user.Profile.OperatorRights.Compress().ToBase64()));
                }
            }

            if (options.IncludeAdminLevel && options.IncludeProfile)
            {
                if (outputClaims.All(p => p.Type != "flex:adminLevel"))
                {
                    // A missing admin level becomes 0; the System and Internal values are swapped
                    // and any other level is emitted unchanged as its number.
                    var adminLevel = user.Profile.OperatorAdminLevel.GetValueOrDefault() switch
                    {
                        (int)OperatorProfileLevel.System => (int)OperatorProfileLevel.Internal,
                        (int)OperatorProfileLevel.Internal => (int)OperatorProfileLevel.System,
                        var value => value
                    };

                    outputClaims.Add(new Claim("flex:adminLevel", $"{adminLevel}"));
                }
            }
        }

        return outputClaims;
    }
}
