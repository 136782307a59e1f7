using Flex.Identity;
using Microsoft.Extensions.Configuration;

namespace Microsoft.AspNetCore.Builder
{
    public static class IApplicationBuilderExtension
    {
        /// <summary>
        /// The sign-in service: first the public-facing origin and base path of the settings
        /// (authority:url, authority:internal) for the URLs it issues, then its endpoints.
        /// </summary>
        public static IApplicationBuilder UseFlexIdentityServer(this IApplicationBuilder app, IConfiguration configuration)
        {
            app.UseMiddleware<PublicFacingUrlMiddleware>(configuration);
            return app.UseIdentityServer();
        }
    }
}
