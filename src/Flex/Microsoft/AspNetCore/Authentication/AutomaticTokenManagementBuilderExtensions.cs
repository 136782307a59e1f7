/*
 * Registers services for automatic token management under cookie authentication, and adds an API
 * key scheme. The overload that takes options stores them and then calls the parameterless one.
 * That one registers a named HTTP client, the token endpoint service, the cookie events class and
 * a configurator for CookieAuthenticationOptions.
 */
using System;
using Flex.Authorization.AutomaticTokenManagement;
using Flex.Authorization.ApiKeyValidation;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Microsoft.AspNetCore.Authentication
{
    public static class AutomaticTokenManagementBuilderExtensions
    {
        public static AuthenticationBuilder AddAutomaticTokenManagement(this AuthenticationBuilder builder, Action<AutomaticTokenManagementOptions> options)
        {
            builder.Services.Configure(options);
            return builder.AddAutomaticTokenManagement();
        }

        public static AuthenticationBuilder AddAutomaticTokenManagement(this AuthenticationBuilder builder)
        {
            builder.Services.AddHttpClient("tokenClient");
            builder.Services.AddTransient<TokenEndpointService>();
            builder.Services.AddTransient<AutomaticTokenManagementCookieEvents>();
            // Plain AddSingleton adds a new registration on every call, and every registered
            // IConfigureOptions runs.
            builder.Services.AddSingleton<IConfigureOptions<CookieAuthenticationOptions>, AutomaticTokenManagementConfigureCookieOptions>();

            return builder;
        }

        public static AuthenticationBuilder AddApiKeySupport(
            this AuthenticationBuilder authenticationBuilder, 
            Action<ApiKeyAuthenticationOptions> options = null)
        {
            // The scheme name is fixed as "API Key"; options may be null.
            return authenticationBuilder.AddScheme<ApiKeyAuthenticationOptions, ApiKeyAuthenticationHandler>("API Key", options);
        }
    }
}
