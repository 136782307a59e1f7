using System.Collections.Generic;
using IdentityServer4.Models;
using Microsoft.Extensions.Configuration;

namespace Flex.Identity.Helpers;

/// <summary>
/// The clients and resources that the sign-in server knows without the database: the product's
/// own applications, from the "clients" settings, and the scopes they ask for.
/// </summary>
public static class Config
{
    public static IEnumerable<IdentityServer4.Models.Client> GetClients(IConfiguration configuration) =>
        configuration.GetSection("clients").Get<List<IdentityServer4.Models.Client>>() ?? new List<IdentityServer4.Models.Client>();

    public static IEnumerable<IdentityResource> GetIdentityResources() => new IdentityResource[]
    {
        new IdentityResources.OpenId(),
        new IdentityResources.Profile(),
        new IdentityResources.Email()
    };

    public static IEnumerable<ApiScope> GetApiScopes() => new[] { new ApiScope("flex_api", "Flex API") };

    /// <summary>
    /// The Flex API: the audience of the tokens that ask for its scope.
    /// </summary>
    public static IEnumerable<ApiResource> GetApiResources() => new[]
    {
        new ApiResource("flex_api", "Flex API") { Scopes = { "flex_api" } }
    };
}
