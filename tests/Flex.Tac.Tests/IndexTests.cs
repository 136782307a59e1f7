/*
 * Renders the Index page with `HtmlRenderer`, backed by a real hub and a JS runtime that only
 * records calls. It then checks that each published log entry becomes one terminal write, and that
 * none follow once the renderer is disposed.
 */
using Flex.Common.PubSub.Services;
using Flex.Common.PubSub.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Xunit;

namespace Flex.Tac.Tests;

public class IndexTests
{
    /// <summary>
    /// The page writes each log entry of the hub into its terminal, in its pattern, and leaves the
    /// hub when it is disposed.
    /// </summary>
    [Fact]
    public async Task WritesLogEntriesUntilDisposed()
    {
        var hub = new Hub();
        var js = new RecordingJSRuntime();
        // Only the hub and the JS runtime are registered, and these are the services the page's
        // rendering needs here.
        var services = new ServiceCollection().AddSingleton<IHub>(hub).AddSingleton<IJSRuntime>(js).BuildServiceProvider();
        var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        await renderer.Dispatcher.InvokeAsync(() => renderer.RenderComponentAsync<Flex.AspNetCore.Pages.Index>());

        // 42 ms formats as ".042" in the page's HH:mm:ss.fff pattern, giving "[13:05:09.042]".
        var entry = new LogEntry { AppName = "Flex v2", Title = "Door 7 opened", Timestamp = new DateTime(2024, 5, 1, 13, 5, 9, 42) };
        await hub.PublishAsync<Packet>(entry);
        // Each recorded call is the identifier plus the second argument, so the expected string
        // holds the expanded line.
        Assert.Equal(new[] { "flexXterm.write [13:05:09.042] [Flex v2] Door 7 opened" }, js.Calls);

        await renderer.DisposeAsync();
        await hub.PublishAsync<Packet>(entry);
        // Publishing after disposal adds no call, so the page has left the hub.
        Assert.Single(js.Calls);
    }

    private sealed class RecordingJSRuntime : IJSRuntime
    {
        public List<string> Calls { get; } = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            // The hub may invoke the page from another thread, so access to the list is locked.
            lock (Calls)
                Calls.Add(identifier + " " + args[1]);
            // The recorder returns the default value for every result type.
            return ValueTask.FromResult(default(TValue));
        }
    }
}
