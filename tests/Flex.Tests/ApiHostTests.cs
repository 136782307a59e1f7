/*
 * Checks two edges of the API host: routes refuse callers without a bearer token, and the
 * controllers' view rendering helpers cannot be reached as routes.
 */
using System.Net;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// API v2 as Flex.Api serves it.
/// </summary>
[Collection("api")]
public class ApiHostTests(ApiHosts hosts)
{
    [Theory]
    [InlineData("/api/v2/cardholders")]
    [InlineData("/api/v2/settings/global")]
    [InlineData("/api/v2/audits")]
    public async Task ApiRefusesARequestWithoutToken(string path)
    {
        // Anonymous comes from the same test server but carries no Authorization header.
        var response = await hosts.Anonymous.GetAsync(path);

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task TheControllersRenderHelpersAreNoEndpoints()
    {
        var response = await hosts.Api.GetAsync("/api/v2/hardware/assa/RenderPartial/Shared/_Layout");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }
}
