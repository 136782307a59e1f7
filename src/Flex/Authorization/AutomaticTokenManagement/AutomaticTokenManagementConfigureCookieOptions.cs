/*
 * Configures cookie authentication so that only the options named after the default sign-in scheme
 * get AutomaticTokenManagementCookieEvents as their events type. Unnamed options are left as they
 * are.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.AutomaticTokenManagement
{
    /// <summary>
    /// Setup for the cookie middleware that use <see cref="AutomaticTokenManagementCookieEvents"/> for automatic token management
    /// </summary>
    public class AutomaticTokenManagementConfigureCookieOptions : IConfigureNamedOptions<CookieAuthenticationOptions>
    {
        private readonly AuthenticationScheme _scheme;

        public AutomaticTokenManagementConfigureCookieOptions(IAuthenticationSchemeProvider provider)
        {
            // Blocks on the async lookup once, at construction, because option configuration is
            // synchronous. Name is later read without a null check.
            _scheme = provider.GetDefaultSignInSchemeAsync().GetAwaiter().GetResult();
        }

        public void Configure(CookieAuthenticationOptions options)
        {
        }

        public void Configure(string name, CookieAuthenticationOptions options)
        {
            if (name == _scheme.Name)
            {
                options.EventsType = typeof(AutomaticTokenManagementCookieEvents);
            }
        }
    }
}
