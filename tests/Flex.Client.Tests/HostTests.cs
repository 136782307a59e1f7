/*
 * Starts Flex.Api through its WebHostServiceFactory on the in-process test server. It takes an
 * HttpClient from the server registered in the static Startup.ServiceProvider. It checks that
 * three client routes each return the Blazor host page and that the framework, site and
 * SweetAlert2 files are served.
 */
using System.Net;
using Flex;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Client.Tests;

/// <summary>
/// Flex.Api as its program starts it (settings, Dust against PostgreSQL, the host), serving the
/// client: the host page for every client route, and the client's files.
/// </summary>
public class HostTests
{
    [Fact]
    public async Task ServesTheHostPageAndTheClientFiles()
    {
        // Sets the working directory to the test output so that paths the host resolves against it
        // point there.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var factory = new WebHostServiceFactory(Array.Empty<string>(), builder => builder.UseTestServer());
        await factory.StartAsync();
        // The cast holds because UseTestServer made the registered IServer a TestServer;
        // Startup.ServiceProvider is read only after StartAsync has run.
        var client = ((TestServer)Startup.ServiceProvider.GetRequiredService<IServer>()).CreateClient();

        // The routes include one with an id segment, and all must return the same host page.
        foreach (var route in new[] { "/", "/cardholders", "/cardholder/AAAAAAAAAAAAAAAAAAAAAA" })
        {
            var page = await client.GetAsync(route);
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            var html = await page.Content.ReadAsStringAsync();
            Assert.Contains("<div id=\"app\">", html);
            Assert.Contains("_framework/blazor.webassembly.js", html);
            Assert.Contains("<base href=\"/\" />", html);
        }

        foreach (var file in new[] { "/_framework/blazor.webassembly.js", "/js/flex.js", "/css/flex.css",
                     "/_content/CurrieTechnologies.Razor.SweetAlert2/sweetAlert2.min.js" })
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(file)).StatusCode);
    }
}
