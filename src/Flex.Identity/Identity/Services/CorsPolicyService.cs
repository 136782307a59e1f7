using System;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Flex.Identity.Services;

/*
Database-backed CORS policy service that compares origins in lower case.
It takes the list of allowed origins from all clients and allows CORS requests to come from those origins.
This implementation hits the database each time.
*/

public class CorsPolicyService : ICorsPolicyService
{
    readonly IHttpContextAccessor _context;
    readonly ILogger<CorsPolicyService> _logger;

    public CorsPolicyService(IHttpContextAccessor context, ILogger<CorsPolicyService> logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _logger = logger;
    }

    public async Task<bool> IsOriginAllowedAsync(string origin)
    {
        // Stored origins must be lower case to match, because only the incoming value is lowered.
        origin = origin.ToLowerInvariant();
        // The context is resolved from the current request's scope, so this needs a live
        // HttpContext.
        var dbContext = _context.HttpContext.RequestServices.GetRequiredService<IConfigurationDbContext>();
        // An origin registered for any client allows the request, not only the calling client.
        var found = await dbContext.ClientCorsOrigins.Where(p => p.Origin == origin).AnyAsync();

        _logger.LogDebug("Origin {origin} is allowed: {originAllowed}", origin, found);

        return found;
    }
}
