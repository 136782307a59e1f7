using Flex.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tac.Tests;

/// <summary>
/// Flex Tac as its program starts it: its factory and settings (./config), here on the in-process
/// test server. One host for the tests: the SmartInspect sessions share one logging host.
/// </summary>
public sealed class TacHost : IAsyncLifetime
{
    public WebHostServiceFactory Factory { get; private set; }

    public HttpClient Client { get; private set; }

    public async Task InitializeAsync()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        Factory = new WebHostServiceFactory(Array.Empty<string>(), builder => builder.UseTestServer());
        await Factory.StartAsync();
        Client = ((TestServer)Factory.Host.Services.GetRequiredService<IServer>()).CreateClient();
    }

    public async Task DisposeAsync()
    {
        await Factory.Host.StopAsync();
        Factory.Host.Dispose();
    }
}

[CollectionDefinition(nameof(TacHost))]
public class TacHostCollection : ICollectionFixture<TacHost>
{
}
