/*
 * Handles the IdentityServer resource-owner password grant against OperatorStore. When the
 * credentials check passes, it loads the operator and copies its stored claims. It adds the
 * requesting client's id. It then adds profile name, compressed rights and admin level according
 * to ClaimOptions. The result uses the operator's UniqueKey as subject. When the check fails,
 * context.Result is left as it was.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel;
using IdentityServer4.Validation;
using Flex.Identity.Options;
using Flex.Identity.Services;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Linq;
using Flex.Common.Compression;

namespace Flex.Identity.Validation;

public class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
{
    private readonly OperatorStore _store;
    private readonly ClaimOptions _claimOptions;

    public ResourceOwnerPasswordValidator(OperatorStore store, IOptions<ClaimOptions> claimOptions)
    {
        _store = store;
        _claimOptions = claimOptions.Value;
    }

    public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
    {
        var validated = await _store.ValidateCredentials(context.UserName, context.Password);

        if (validated)
        {
            var user = await _store.FindByUsername(context.UserName);

            var claims = user.Claims.Select(p => new Claim(p.ClaimType, p.ClaimValue)).ToList();

            // Every token issued here records which client requested it.
            claims.Add(new Claim("flex:client", context.Request.Client.ClientId));

            // The profile name is added only when it is non-empty and IncludeProfile is set.
            if (!string.IsNullOrEmpty(user.OperatorProfileName) && _claimOptions.IncludeProfile)
            {
                claims.Add(new Claim("flex:profile", user.OperatorProfileName));
            }

            // With no Profile, neither rights nor admin level is added, whatever ClaimOptions
            // says.
            if (user.Profile is not null)
            {
                // OperatorRights pass through Compress and then ToBase64 so they fit in a single
                // claim string.
                if (_claimOptions.IncludeRights)
                    claims.Add(new Claim("flex:rights", user.Profile.OperatorRights.Compress().ToBase64()));

                if (_claimOptions.IncludeAdminLevel)
                {
                    // A null level becomes 0. Internal and System are swapped before the claim is
                    // written and other levels pass through, so a stored Internal appears as
                    // System's integer value.
                    var value = (OperatorProfileLevel)user.Profile.OperatorAdminLevel.GetValueOrDefault();
                    value = value switch
                    {
                        OperatorProfileLevel.Internal => OperatorProfileLevel.System,
                        OperatorProfileLevel.System => OperatorProfileLevel.Internal,
                        _ => value
                    };

                    claims.Add(new Claim("flex:adminLevel", ((int)value).ToString()));
                }
            }

            // Subject is UniqueKey as text, authentication method "pwd", identity provider
            // "local".
            context.Result = new GrantValidationResult(user.UniqueKey.ToString(), "pwd", claims, "local");
        }
    }
}
