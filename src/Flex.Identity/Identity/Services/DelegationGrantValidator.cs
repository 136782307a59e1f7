/*
 * Implements the delegation extension grant, in which a caller presents an existing access token
 * in the token parameter and receives a new token for the same subject, issued to the requesting
 * client. The token is validated, and its sub claim is used to find an operator through
 * OperatorStore. The new token's claims are the operator's stored claims plus flex-specific
 * claims, each gated by ClaimOptions. Any failure ends with InvalidGrant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;
using IdentityServer4.Validation;
using Flex.EntityFrameworkCore;
using Flex.Identity.Options;
using Microsoft.Extensions.Options;

namespace Flex.Identity.Services;

public class DelegationGrantValidator : IExtensionGrantValidator
{
    readonly ITokenValidator _validator;
    readonly OperatorStore _store;
    readonly ClaimOptions _claimOptions;

    public DelegationGrantValidator(
        ITokenValidator validator,
        OperatorStore store,
        IOptions<ClaimOptions> claimOptions)
    {
        _validator = validator;
        _store = store;
        _claimOptions = claimOptions.Value;
    }

    public async Task ValidateAsync(ExtensionGrantValidationContext context)
    {
        var token = context.Request.Raw.Get("token");
        if (string.IsNullOrEmpty(token))
        {
            context.Result = new GrantValidationResult(IdentityServer4.Models.TokenRequestErrors.InvalidGrant);
            return;
        }

        // Only a failure at this step passes the validator's error text back; the other rejections
        // carry no description.
        var result = await _validator.ValidateAccessTokenAsync(token);
        if (result.IsError)
        {
            context.Result = new GrantValidationResult(IdentityServer4.Models.TokenRequestErrors.InvalidGrant, result.Error);
            return;
        }
        var sub = result.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
        // A token without a sub claim is treated the same as an unknown operator.
        var user = string.IsNullOrEmpty(sub) ? null : await _store.FindBySubjectId(sub);
        if (user == null)
        {
            context.Result = new GrantValidationResult(IdentityServer4.Models.TokenRequestErrors.InvalidGrant);
            return;
        }
        var outputClaims = user
            .Claims
            .Select(p => new Claim(p.ClaimType, p.ClaimValue))
            .ToList();
        outputClaims.Add(new Claim("flex:client", context.Request.Client.ClientId));
        
        if (!string.IsNullOrEmpty(user.OperatorProfileName) && _claimOptions.IncludeProfile)
        {
            outputClaims.Add(new Claim("flex:profile", user.OperatorProfileName));
        }

        if (user.Profile != null)
        {
            if (_claimOptions.IncludeRights)
            {
                outputClaims.Add(new Claim("flex:rights", user.Profile.OperatorRights.Compress().ToBase64()));
            }
            if (_claimOptions.IncludeAdminLevel)
            {
                var adminLevel = user.Profile.OperatorAdminLevel ?? 0;
                // System and Internal swap places before being emitted, other values pass
                // unchanged, and a null level is emitted as 0. For example, a stored System level
                // yields a claim holding the Internal value.
                adminLevel = adminLevel switch
                {
                    (int)OperatorProfileLevel.System => (int)OperatorProfileLevel.Internal,
                    (int)OperatorProfileLevel.Internal => (int)OperatorProfileLevel.System,
                    _ => adminLevel
                };
                outputClaims.Add(new Claim("flex:adminLevel", adminLevel.ToString()));
            }
        }

        context.Result = new GrantValidationResult(sub, GrantType, outputClaims);
    }

    /// <summary>
    /// IdentityServer picks this validator when the token request's grant_type equals this name.
    /// </summary>
    public string GrantType => "delegation";
}
