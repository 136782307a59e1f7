/*
 * Fetches the console page from the shared in-process Tac host under /flex-tac/. It checks the
 * page's markup and that both the terminal script and the Blazor script are served beneath that
 * path.
 */
using System.Net;
using Xunit;

namespace Flex.Tac.Tests;

[Collection(nameof(TacHost))]
public class HostTests
{
    private readonly TacHost _host;

    public HostTests(TacHost host)
    {
        _host = host;
    }

    [Fact]
    public async Task ServesTheConsoleUnderItsPath()
    {
        var page = await _host.Client.GetAsync("/flex-tac/");
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        var html = await page.Content.ReadAsStringAsync();
        // The base href makes the page's relative script and asset URLs resolve under /flex-tac/.
        Assert.Contains("<base href=\"/flex-tac/\"", html);
        // Blazor Server marks its prerendered components with this type in the page.
        Assert.Contains("\"type\":\"server\"", html);

        // The terminal's script from the npm registry and the Blazor script.
        Assert.Equal(HttpStatusCode.OK, (await _host.Client.GetAsync("/flex-tac/lib/xterm/xterm.js")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await _host.Client.GetAsync("/flex-tac/_framework/blazor.server.js")).StatusCode);
    }
}
