namespace Flex
{
    using System;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.HttpOverrides;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Options;

    /// <summary>
    /// Allows for setting forwarded headers when running behind proxies.
    /// </summary>
    /// <remarks>
    /// Enable this when running behind proxies by setting an environment variable named <i>ForwardedHeaders_Enabled</i> to <i>true</i>.
    /// </remarks>
    public class ForwardedHeadersOptionsSetup : IConfigureOptions<ForwardedHeadersOptions>
    {
        /// <summary>
        /// Application configuration
        /// </summary>
        private readonly IConfiguration _configuration;

        public ForwardedHeadersOptionsSetup(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Allowing configuration via environmental variables.
        /// </summary>
        /// <param name="options">The forwarded header options.</param>
        public void Configure(ForwardedHeadersOptions options)
        {
            // Stays with the framework defaults unless ForwardedHeaders_Enabled is "true" in any
            // letter case.
            if (!string.Equals("true", _configuration["ForwardedHeaders_Enabled"], StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
            // Clearing the lists makes forwarded headers accepted from any proxy rather than only
            // loopback; this must stay paired with the startup filter's same flag check.
            options.KnownNetworks.Clear();
            options.KnownProxies.Clear();
        }
    }
}
