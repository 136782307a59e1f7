/*
 * Wraps each HTTP request in a SmartInspect method block. The session is colored by HTTP verb and
 * entered under the method and path. It then logs the request URL with two query keys removed and
 * calls the rest of the pipeline. Errors from later middleware are logged and rethrown. The
 * finally block always leaves the block and restores the session color.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using System.Linq;
using System.Collections.Generic;
using Gurock.SmartInspect;

namespace Flex
{
    public class RequestLoggerMiddleware
    {
        private readonly RequestDelegate _next;

        public RequestLoggerMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// The session is resolved for each call as an extra InvokeAsync parameter rather than
        /// through the constructor.
        /// </summary>
        public async Task InvokeAsync(HttpContext httpContext, ISession<RequestLoggerMiddleware> logger)
        {
            // Skip ignored routes unless the logger is at debug level.
            if (logger.Level != Level.Debug && IgnoreRoutes.Any(p => httpContext.Request.Path.StartsWithSegments(p)))
            {
                await _next(httpContext);
                return;
            }

            // Restore old color on completion
            var oldColor = logger.Color;

            // Verbs other than the four listed keep the session's current color.
            logger.Color = httpContext.Request.Method switch
            {
                "DELETE" => Color.Yellow,
                "POST" => Color.Cyan,
                "PUT" => Color.Coral,
                "GET" => Color.LimeGreen,
                _ => logger.Color
            };

            // For example "GET /api/items"; LeaveMethod gets the same string so the entry and exit
            // pair up.
            var name = $"{httpContext.Request.Method} {httpContext.Request.Path}";
            logger.EnterMethod(Level.Message, name);
            try
            {
                // Log the request out
                var request = httpContext.Request;

                // Remove the token if it's in the query string for security purposes.
                var queryStringObject = request.Query.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
                // Because the dictionary's comparer ignores case, keys such as "access_token" are
                // also removed.
                if (queryStringObject.ContainsKey("Access_Token"))
                {
                    queryStringObject.Remove("Access_Token");
                }

                if (queryStringObject.ContainsKey("code"))
                {
                    queryStringObject.Remove("code");
                }

                var queryString = QueryString.Create(queryStringObject);
                logger.LogString(Level.Verbose, @"Request", $"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}{queryString}");

                await _next(httpContext);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                throw;// Re-throw
            }
            finally
            {
                logger.LeaveMethod(Level.Message, name);
                logger.Color = oldColor;
            }
        }

        /// <summary>
        /// Prefixes match whole path segments, ignoring case, so "/lib/x" and "/LIB" are skipped
        /// but "/library" is not.
        /// </summary>
        private static readonly string[] IgnoreRoutes = new[]
        {
            "/_content",
            "/_framework",
            "/lib",
            "/signalr",
            "/IDP",
            "/ManagementServer",
            "/serverAPI",
            "/RCServer"
        };
    }
}
