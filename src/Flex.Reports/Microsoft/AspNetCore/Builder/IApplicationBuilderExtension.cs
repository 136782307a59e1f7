namespace Microsoft.AspNetCore.Builder
{
    using System.IO;

    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.FileProviders;
    using Microsoft.Extensions.Hosting;

    /// <summary>
    /// Extension methods for the IApplicationBuilder.
    /// </summary>
    public static class IApplicationBuilderExtension
    {
        /// <summary>
        /// Adds middleware for enabling debugging scripts.
        /// </summary>
        /// <param name="app">The application builder</param>
        /// <param name="env">The web hosting environment.</param>
        public static IApplicationBuilder UseTypescriptDebuggingSupport(this IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Outside Development the Scripts folder is not served, so TypeScript sources stay
            // unexposed in production.
            if (!env.IsDevelopment())
            {
                return app;
            }

            // PhysicalFileProvider requires the Scripts folder under the content root to exist.
            var fileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "Scripts"));

            return app.UseFileServer(new FileServerOptions
            {
                FileProvider = fileProvider,
                RequestPath = new PathString("/Scripts")
            });
        }
    }
}
