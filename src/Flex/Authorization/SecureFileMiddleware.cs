/*
 * Middleware that blocks unauthenticated requests under the file server's RequestPath by issuing
 * an authentication challenge. All other requests pass straight to the next component in the
 * pipeline.
 */
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Flex.Authorization
{
    public class SecureFileMiddleware
    {
        #region Constructor

        public SecureFileMiddleware(
            RequestDelegate next, 
            FileServerOptions options, 
            ISession<SecureFileMiddleware> logger)
        {
            _next = next;
            _options = options;
            _logger = logger;
        }

        #endregion

        #region Privates

        private readonly RequestDelegate _next;
        private readonly FileServerOptions _options;
        private readonly ISession<SecureFileMiddleware> _logger;

        #endregion

        #region Methods

        public async Task InvokeAsync(HttpContext httpContext)
        {
            // StartsWithSegments matches whole path segments, so with RequestPath /files a request
            // for /files/a.txt is checked but /filesx is not. The challenge uses the default
            // scheme and ends the pipeline.
            if (httpContext.Request.Path.StartsWithSegments(_options.RequestPath) && !httpContext.IsAuthenticated())
            {
                await httpContext.ChallengeAsync();

                return;
            }
                
            await _next.Invoke(httpContext);
        }

        #endregion
    }
}
