/*
 * Supplies user claims for tokens and userinfo, and reports whether a user is active, in both
 * cases by looking up the operator by subject id in OperatorStore. Stored claims are filtered to
 * the requested types. Then the user name, the client id and the profile name as role are
 * appended, along with profile, rights and admin level claims gated by the options. An unknown
 * subject gets no claims and is reported inactive.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using IdentityModel;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using System.Threading.Tasks;
using Flex.Identity.Options;
using Microsoft.Extensions.Options;
using IdentityServer4.Services;

namespace Flex.Identity.Services;

public class OperatorProfileService : IProfileService
{
    readonly OperatorStore _store;
    readonly ILogger<OperatorProfileService> _logger;
    readonly ClaimOptions _claimOptions;

    public OperatorProfileService(OperatorStore store, ILogger<OperatorProfileService> logger, IOptions<ClaimOptions> claimOptions)
    {
        _store = store;
        _logger = logger;
        _claimOptions = claimOptions.Value;
    }

    public async Task GetProfileDataAsync(ProfileDataRequestContext context)
    {
        context.LogProfileRequest(_logger);
        var user = await _store.FindBySubjectId(context.Subject.GetSubjectId());

        if (user == null)
        {
            return;
        }

        // AddRequestedClaims keeps only the stored claims whose types were requested.
        if (context.RequestedClaimTypes.Any())
        {
            var claims = user.Claims
                .Select(p => new Claim(p.ClaimType, p.ClaimValue))
                .ToList();
            context.AddRequestedClaims(claims);
        }

        // Add custom claims
        if (context.IssuedClaims.All(p => p.Value != user.OperatorUserName))
        {
            // The user name is added only if no issued claim already carries it as a value. It
            // goes in as name when that type is absent, otherwise as preferred_username, and not
            // at all if both types are already taken.
            if (context.IssuedClaims.All(p => p.Type != JwtClaimTypes.Name))
            {
                context.IssuedClaims.Add(new Claim(JwtClaimTypes.Name, user.OperatorUserName));
            }
            else if (context.IssuedClaims.All(p => p.Type != JwtClaimTypes.PreferredUserName))
            {
                context.IssuedClaims.Add(new Claim(JwtClaimTypes.PreferredUserName, user.OperatorUserName));
            }
        }
        context.IssuedClaims.Add(new Claim("flex:client", context.Client.ClientId));
        if (!string.IsNullOrEmpty(user.OperatorProfileName))
        {
            if (_claimOptions.IncludeProfile)
            {
                context.IssuedClaims.Add(new Claim("flex:profile", user.OperatorProfileName));
            }
            // The role claim is emitted whenever a profile name exists, regardless of
            // IncludeProfile.
            context.IssuedClaims.Add(new Claim("role", user.OperatorProfileName));
        }

        if (user.Profile != null)
        {
            if (_claimOptions.IncludeRights)
            {
                context.IssuedClaims.Add(new Claim("flex:rights", user.Profile.OperatorRights.Compress().ToBase64()));
            }
            if (_claimOptions.IncludeAdminLevel)
            {
                var adminLevel = user.Profile.OperatorAdminLevel ?? 0;
                // Same swap as in the delegation grant: System and Internal exchange values, and a
                // null level becomes 0.
                adminLevel = adminLevel switch
                {
                    (int)OperatorProfileLevel.System => (int)OperatorProfileLevel.Internal,
                    (int)OperatorProfileLevel.Internal => (int)OperatorProfileLevel.System,
                    _ => adminLevel
                };
                context.IssuedClaims.Add(new Claim("flex:adminLevel", adminLevel.ToString()));
            }
        }

        context.LogIssuedClaims(_logger);
    }

    public async Task IsActiveAsync(IsActiveContext context)
    {
        var user = await _store.FindBySubjectId(context.Subject.GetSubjectId());
        // A user counts as active only when found and OperatorEnabled is nonzero.
        context.IsActive = user != null && user.OperatorEnabled != 0;
    }
}
