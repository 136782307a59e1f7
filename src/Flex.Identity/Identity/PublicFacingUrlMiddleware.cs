/*
 * Prepares IdentityServer's origin and base path on each request before passing it on. The
 * constructor reads the authority URLs and the trim flag from configuration once. Invoke logs the
 * request host, then overrides the origin only when an internal authority is configured. It always
 * sets the base path from the request's PathBase.
 */
using System.Net.Http;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using Flex.Identity.Extensions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Flex.Identity;

public class PublicFacingUrlMiddleware
{
    private readonly RequestDelegate _next;
    private readonly string _publicFacingUri;
    private readonly string _internalUri;
    private readonly bool _trimEnd;
    private readonly Gurock.SmartInspect.ISession _logger;

    public PublicFacingUrlMiddleware(ISession<PublicFacingUrlMiddleware> logger, RequestDelegate next,
        IConfiguration configuration)
    {
        _logger = logger;
        _publicFacingUri = configuration["authority:url"];
        _internalUri = configuration["authority:internal"];
        // The trim flag defaults to true when authority:trim is absent.
        _trimEnd = configuration.GetValue("authority:trim", true);
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        var request = context.Request;

        _logger.LogString("host", request.Host.Host);
        
        // The origin comes from authority:url, not authority:internal; the internal value only
        // switches the override on.
        if (!string.IsNullOrEmpty(_internalUri))
            context.SetIdentityServerOrigin(_trimEnd ? _publicFacingUri.TrimEnd("/identity") : _publicFacingUri);
        
        // PathBase is stored without a trailing slash.
        context.SetIdentityServerBasePath(request.PathBase.Value.RemoveTrailingSlash());
        
        await _next.Invoke(context);
    }
}
