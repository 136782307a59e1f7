namespace Flex
{
    using System;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;

    /// <summary>
    /// Registers the Host Filtering middleware early in the pipeline.
    /// </summary>
    internal class HostFilteringStartupFilter : IStartupFilter
    {
        /// <summary>
        /// Registers the Host Filtering middleware early in the pipeline.
        /// </summary>
        /// <param name="next">The <see cref="IStartupFilter"/>.</param>
        /// <returns>The Host Filtering middleware.</returns>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
        {
            // Wrapping next puts host filtering ahead of all middleware added in
            // Startup.Configure, so requests with disallowed Host headers are rejected first.
            return app =>
            {
                app.UseHostFiltering();
                next(app);
            };
        }
    }
}
