/*
 * Options type for ApiKeyAuthenticationHandler; it adds no settings of its own.
 */
using Microsoft.AspNetCore.Authentication;

namespace Flex.Authorization.ApiKeyValidation
{
    public class ApiKeyAuthenticationOptions : AuthenticationSchemeOptions
    {
    }
}
