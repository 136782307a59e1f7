/*
 * Authenticates each request before the rest of the pipeline runs. It first records the request's
 * original path in an authentication feature. It then lets every scheme that handles requests
 * directly try to take over the request. If none of them does, it tries the cookie, "Bearer" and
 * "API Key" schemes in turn and takes the first principal it finds as the request's user. Finally
 * it passes control to the next middleware, whether or not anyone was authenticated.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using System;
using Gurock.SmartInspect;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace Flex.Authorization
{
    public class AuthenticationMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ISession<AuthenticationMiddleware> _logger;

        public AuthenticationMiddleware(RequestDelegate next, IAuthenticationSchemeProvider schemes, ISession<AuthenticationMiddleware> logger)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            Schemes = schemes ?? throw new ArgumentNullException(nameof(schemes));
            _logger = logger;
        }

        public IAuthenticationSchemeProvider Schemes { get; set; }

        public async Task InvokeAsync(HttpContext context)
        {
            // The feature is set before any handler runs, so handlers and later challenge code can
            // read the path and path base as they were first received.
            context.Features.Set<IAuthenticationFeature>(new AuthenticationFeature()
            {
                OriginalPath = context.Request.Path,
                OriginalPathBase = context.Request.PathBase
            });

            var handlers = context.RequestServices.GetRequiredService<IAuthenticationHandlerProvider>();
            
            // A handler that returns true from HandleRequestAsync has already produced the
            // response, so the method returns without calling the next middleware.
            foreach (var scheme in await Schemes.GetRequestHandlerSchemesAsync())
            {
                var handler = await handlers.GetHandlerAsync(context, scheme.Name) as IAuthenticationRequestHandler;
                if (handler != null && await handler.HandleRequestAsync())
                    return;
            }

            // Order decides precedence: a request carrying both a cookie and a bearer token is
            // authenticated by the cookie, and the loop stops there.
            string[] schemeNames = new[] {
                CookieAuthenticationDefaults.AuthenticationScheme,
                "Bearer",
                "API Key"
            };
            
            foreach(string schemeName in schemeNames)
            {
                // Names with no registered scheme return null and are skipped, so an app may
                // register only some of the three.
                var scheme = await Schemes.GetSchemeAsync(schemeName);
                if (scheme != null)
                {
                    var result = await context.AuthenticateAsync(scheme.Name);
                    if (result?.Principal != null)
                    {
                        context.User = result.Principal;
                        break;
                    }
                }
            }
            // Reached even when no scheme produced a principal; context.User is then left
            // unchanged, and authorization decides what happens.
            await _next.Invoke(context);
        }
    }
}
