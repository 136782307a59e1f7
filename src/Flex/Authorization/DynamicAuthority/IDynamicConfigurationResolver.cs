using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace Flex.Authorization.DynamicAuthority
{
    /// <summary>
    /// Gives the OpenId Connect configuration (discovery document) that applies to the current
    /// request.
    /// </summary>
    public interface IDynamicConfigurationResolver
    {
        Task<OpenIdConnectConfiguration> ResolveCurrentOpenIdConfiguration(HttpContext context);
    }
}
