using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace Flex.Authorization.DynamicAuthority
{
    /// <summary>
    /// Defines how <see cref="DynamicAuthorityHandler"/> resolves OpenId Connect configurations.
    /// This implementation uses <see cref="IDynamicAuthorityResolver"/> to dynamically resolve the authority
    /// </summary>
    public class DynamicAuthorityHandlerConfigurationResolver : IDynamicConfigurationResolver
    {
        private readonly IMemoryCache _memoryCache;
        private readonly IDynamicAuthorityResolver _authorityResolver;

        public DynamicAuthorityHandlerConfigurationResolver(IMemoryCache memoryCache, IDynamicAuthorityResolver authorityResolver)
        {
            _memoryCache = memoryCache;
            _authorityResolver = authorityResolver;
        }

        public async Task<OpenIdConnectConfiguration> ResolveCurrentOpenIdConfiguration(HttpContext context)
        {
            var authority = await _authorityResolver.ResolveAuthority(context);
            // One cache entry per authority URL, so requests through the tunnel and direct
            // requests each keep their own discovery document. Concurrent misses for the same
            // authority can each fetch the document.
            return await _memoryCache.GetOrCreateAsync($"DynamicAuthorityHandlerConfigurationResolver__{authority}", async cacheEntry =>
            {
                // An entry is dropped one hour after it is fetched, so changes at the provider
                // show up within that time.
                cacheEntry.AbsoluteExpirationRelativeToNow = _authorityResolver.ExpirationOfConfiguration;
                // Plain http is allowed, as the schemes that resolve through here set RequireHttpsMetadata = false.
                return await new ConfigurationManager<OpenIdConnectConfiguration>($"{authority}/.well-known/openid-configuration",
                    new OpenIdConnectConfigurationRetriever(), new HttpDocumentRetriever { RequireHttps = false }).GetConfigurationAsync(context.RequestAborted);
            });
        }
    }
}
