/*
 * A data-protection token provider bound to its own options type. The options fix the provider
 * name and a 15-minute token lifespan.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Flex.Identity.TokenProvider;

public class PasswordlessLoginTokenProvider<TUser> : DataProtectorTokenProvider<TUser> where TUser : class
{
    /// <summary>
    /// The constructor only forwards its arguments; asking for this options type makes dependency
    /// injection supply the values below.
    /// </summary>
    public PasswordlessLoginTokenProvider(
        IDataProtectionProvider dataProtectionProvider,
        IOptions<PasswordlessLoginTokenProviderOptions> options,
        ILogger<DataProtectorTokenProvider<TUser>> logger
    ) : base(dataProtectionProvider, options, logger)
    {
    }
}
public class PasswordlessLoginTokenProviderOptions : DataProtectionTokenProviderOptions
{
    public PasswordlessLoginTokenProviderOptions()
    {
        Name = "PasswordlessLoginTokenProvider";
        // Tokens older than 15 minutes fail validation in the base provider.
        TokenLifespan = TimeSpan.FromMinutes(15);
    }
}
