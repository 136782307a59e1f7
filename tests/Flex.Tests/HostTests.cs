using System.Net;
using Flex;
using Flex.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The main server as its program starts it: its factory, settings (./config), Dust against
/// PostgreSQL, then the host, here on the in-process test server.
/// </summary>
public class HostTests
{
    private static async Task<HttpClient> StartAsync()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var factory = new WebHostServiceFactory(Array.Empty<string>(), builder => builder.UseTestServer());
        await factory.StartAsync();
        return ((TestServer)Startup.ServiceProvider.GetRequiredService<IServer>()).CreateClient();
    }

    [Fact]
    public async Task HealthAnswersAndUnknownApiPathsAreNotFound()
    {
        var client = await StartAsync();

        var health = await client.GetAsync("/health");
        Assert.Equal(HttpStatusCode.OK, health.StatusCode);
        Assert.Equal("Healthy", await health.Content.ReadAsStringAsync());

        var unknown = await client.GetAsync("/api/v2/nothing-here");
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        Assert.Contains("\"status\":\"fail\"", await unknown.Content.ReadAsStringAsync());

        // Dust made the schema and its seed rows before the host started.
        using var scope = Startup.ServiceProvider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<DraravanFusionModel>();
        Assert.Contains(context.DRARAVANSettings.ToList(), p => p.StationName == "GLOBALDNA");

        // Probing paths are refused before any route.
        var probe = await client.PostAsync("/wp-content", null);
        Assert.Equal(HttpStatusCode.NotFound, probe.StatusCode);
    }
}
