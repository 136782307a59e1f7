using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Flex.Authorization.DynamicAuthority
{
    /// <summary>
    /// Picks the OpenId Connect authority for the current request.
    /// </summary>
    public interface IDynamicAuthorityResolver
    {
        /// <summary>
        /// How long the discovery document of a resolved authority is kept.
        /// </summary>
        TimeSpan ExpirationOfConfiguration { get; }

        Task<string> ResolveAuthority(HttpContext httpContext);
    }
}
