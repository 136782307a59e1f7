using Microsoft.AspNetCore.Identity;
using System;
using System.Threading.Tasks;

namespace Flex.Identity.TokenProvider;

/// <summary>
/// After sending the time based one time password token to user's email.
/// This one time password will be used to verify that user indeed got the email
/// and sign in the user without prompting for password.
/// </summary>
public class PasswordlessLoginTotpTokenProvider<TUser> : TotpSecurityStampBasedTokenProvider<TUser>
        where TUser : class
{
    /// <summary>
    /// Returning false keeps this provider out of the user's two-factor options.
    /// </summary>
    public override Task<bool> CanGenerateTwoFactorTokenAsync(UserManager<TUser> manager, TUser user)
    {
        return Task.FromResult(false);
    }

    /// <summary>
    /// Purpose and email feed the token, so a code validates only for the same purpose and email.
    /// </summary>
    public override async Task<string> GetUserModifierAsync(string purpose, UserManager<TUser> manager, TUser user)
    {
        var email = await manager.GetEmailAsync(user);
        return "PasswordlessLogin:" + purpose + ":" + email;
    }
}
