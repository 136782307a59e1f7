using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// API v2 (033) as Flex.Api serves it.
/// </summary>
public class ApiHostTests
{
    internal static async Task<HttpClient> StartAsync()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var factory = new WebHostServiceFactory(Array.Empty<string>(), builder => builder.UseTestServer());
        await ((Task<Task>)factory.StartAsync()).Unwrap();
        return ((TestServer)Startup.ServiceProvider.GetRequiredService<IServer>()).CreateClient();
    }

    [Theory]
    [InlineData("/api/v2/cardholders")]
    [InlineData("/api/v2/settings/global")]
    [InlineData("/api/v2/audits")]
    public async Task ApiRefusesARequestWithoutToken(string path)
    {
        var client = await StartAsync();

        var response = await client.GetAsync(path);

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
