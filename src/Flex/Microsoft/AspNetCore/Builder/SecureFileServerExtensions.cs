/*
 * Places SecureFileMiddleware ahead of the static file server, passing both the same
 * FileServerOptions.
 */
using Microsoft.AspNetCore.Http;

namespace Microsoft.AspNetCore.Builder
{
	public static class SecureFileServerExtensions
	{
		public static IApplicationBuilder UseSecureFileServer(this IApplicationBuilder app, FileServerOptions options)
		{
			// Registered before UseFileServer, so it handles each request before the file server.
			app.UseMiddleware<Flex.Authorization.SecureFileMiddleware>(options);
			return app.UseFileServer(options);
		}
	}
}
