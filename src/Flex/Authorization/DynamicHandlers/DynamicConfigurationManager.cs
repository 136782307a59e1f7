using System.Threading;
using System.Threading.Tasks;
using Flex.Authorization.DynamicAuthority;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace Flex.Authorization.DynamicHandlers
{
    /// <summary>
    /// Configuration manager of the dynamic handlers: each call asks the request's
    /// <see cref="IDynamicConfigurationResolver"/> for the configuration of the authority that
    /// this request uses, so one scheme serves the direct and the tunnelled host.
    /// </summary>
    internal class DynamicConfigurationManager : IConfigurationManager<OpenIdConnectConfiguration>
    {
        private readonly IHttpContextAccessor _contextAccessor;

        public DynamicConfigurationManager(IHttpContextAccessor contextAccessor)
        {
            _contextAccessor = contextAccessor;
        }

        public Task<OpenIdConnectConfiguration> GetConfigurationAsync(CancellationToken cancel)
        {
            var context = _contextAccessor.HttpContext;
            return context.RequestServices.GetRequiredService<IDynamicConfigurationResolver>().ResolveCurrentOpenIdConfiguration(context);
        }

        /// <summary>
        /// The resolver caches per authority with its own expiry, so there is nothing to refresh here.
        /// </summary>
        public void RequestRefresh()
        {
        }
    }
}
