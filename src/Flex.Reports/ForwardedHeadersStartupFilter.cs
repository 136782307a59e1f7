namespace Flex
{
    using System;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.Extensions.Configuration;

    /// <summary>
    /// Registers the Forwarded headers middleware early in the pipeline.
    /// </summary>
    /// <remarks>
    /// Enable this when running behind proxies by setting an environment variable named <i>ForwardedHeaders_Enabled</i> to <i>true</i>.
    /// </remarks>
    public class ForwardedHeadersStartupFilter : IStartupFilter
    {
        /// <summary>
        /// Application configuration
        /// </summary>
        private readonly IConfiguration _configuration;

        public ForwardedHeadersStartupFilter(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Registers the Forwarded headers middleware early in the pipeline.
        /// </summary>
        /// <param name="next">The next startup filter in the pipeline.</param>
        /// <returns>The Forwarded header middleware.</returns>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
        {
            // Uses the same flag as ForwardedHeadersOptionsSetup, so the middleware runs only when
            // its options were configured.
            if (!string.Equals("true", _configuration["ForwardedHeaders_Enabled"], StringComparison.OrdinalIgnoreCase))
            {
                return next;
            }

            return app =>
            {
                // Runs before every later middleware so scheme and client address are rewritten
                // before logging, redirects or authentication read them.
                app.UseForwardedHeaders();
                next(app);
            };
        }
    }
}
