// Stand-in for IdentityServer4 4.x (not served): the extension methods that the host calls.
using System.Security.Claims;
using System.Security.Principal;
using IdentityServer4.Configuration;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace IdentityServer4.Extensions
{
    public static class PrincipalExtensions
    {
        public static string GetSubjectId(this IPrincipal principal)
        {
            var claim = (principal?.Identity as ClaimsIdentity)?.FindFirst("sub")
                        ?? (principal as ClaimsPrincipal)?.FindFirst("sub");
            return claim?.Value ?? throw new InvalidOperationException("sub claim is missing");
        }
    }

    public static class HttpContextExtensions
    {
        const string OriginKey = "idsvr:IdentityServerOrigin";
        const string BasePathKey = "idsvr:IdentityServerBasePath";

        /// <summary>Makes the given URL's scheme and host the origin of the URLs that this request issues.</summary>
        public static void SetIdentityServerOrigin(this HttpContext context, string value)
        {
            var uri = new Uri(value);
            context.Items[OriginKey] = uri.Scheme + "://" + uri.Authority;
        }

        public static void SetIdentityServerBasePath(this HttpContext context, string value)
        {
            context.Items[BasePathKey] = value;
        }

        /// <summary>The origin and base path set for this request, else the request's own.</summary>
        public static string GetIdentityServerBaseUrl(this HttpContext context)
        {
            var origin = context.Items[OriginKey] as string ?? context.Request.Scheme + "://" + context.Request.Host;
            var basePath = context.Items[BasePathKey] as string ?? context.Request.PathBase.Value;
            return (origin + basePath).TrimEnd('/');
        }

        /// <summary>The fixed IssuerUri where one is set, else the base URL of the request.</summary>
        public static string GetIdentityServerIssuerUri(this HttpContext context, IdentityServerOptions options)
        {
            var issuer = string.IsNullOrEmpty(options.IssuerUri) ? context.GetIdentityServerBaseUrl() : options.IssuerUri.TrimEnd('/');
            return options.LowerCaseIssuerUri ? issuer.ToLowerInvariant() : issuer;
        }
    }

    public static class ProfileDataRequestContextExtensions
    {
        /// <summary>Issues those of the claims whose type was requested.</summary>
        public static void AddRequestedClaims(this ProfileDataRequestContext context, IEnumerable<Claim> claims)
        {
            if (context.RequestedClaimTypes.Any())
            {
                context.IssuedClaims.AddRange(claims.Where(p => context.RequestedClaimTypes.Contains(p.Type)));
            }
        }

        public static void LogProfileRequest(this ProfileDataRequestContext context, ILogger logger)
        {
            logger.LogDebug("Get profile called for subject {subject} from client {client} with claim types {claimTypes} via {caller}",
                context.Subject?.FindFirst("sub")?.Value, context.Client?.ClientId, context.RequestedClaimTypes, context.Caller);
        }

        public static void LogIssuedClaims(this ProfileDataRequestContext context, ILogger logger)
        {
            logger.LogDebug("Issued claims: {claims}", context.IssuedClaims.Select(p => p.Type));
        }
    }
}
