using System.Security.Claims;
using System.Threading.Tasks;

namespace Flex.Authorization.ApiKeyValidation
{
    /// <summary>
    /// Turns an API key into the operator it was issued for.
    /// </summary>
    public interface IApiKeyAuthentication
    {
        /// <summary>
        /// Returns null when the key is not a Flex API key, its operator is unknown or its device
        /// is blocked.
        /// </summary>
        Task<ClaimsPrincipal> AuthenticateAsync(string key, string authenticationScheme);
    }
}
