using Flex.Common.PubSub.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tac.Tests;

[Collection(nameof(TacHost))]
public class PipeTests
{
    private readonly TacHost _host;

    public PipeTests(TacHost host)
    {
        _host = host;
    }

    /// <summary>
    /// A session's entry goes through the pipe protocol to the background task, which publishes it
    /// on the hub; the page's pattern makes its terminal line.
    /// </summary>
    [Fact]
    public async Task SessionEntryArrivesOnTheHubThroughThePipe()
    {
        var services = _host.Factory.Host.Services;
        var marker = Guid.NewGuid().ToString();
        var arrived = new TaskCompletionSource<LogEntry>(TaskCreationOptions.RunContinuationsAsynchronously);
        var hub = services.GetRequiredService<IHub>();
        hub.Subscribe<Packet>(this, p =>
        {
            if (p is LogEntry entry && entry.Title.Contains(marker))
                arrived.TrySetResult(entry);
        });
        var session = services.GetRequiredService<ISession<PipeTests>>();

        // Entries that find no pipe yet are dropped; the protocol reconnects once a second.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        while (!arrived.Task.IsCompleted && !timeout.IsCancellationRequested)
        {
            session.LogMessage("Door {0} opened", marker);
            await Task.WhenAny(arrived.Task, Task.Delay(250));
        }
        hub.Unsubscribe(this);

        var received = await arrived.Task.WaitAsync(TimeSpan.Zero);
        Assert.Equal(PacketType.LogEntry, received.PacketType);
        Assert.Equal(typeof(PipeTests).FullName, received.SessionName);
        Assert.Equal(Level.Message, received.Level);
        var line = new PatternParser { Pattern = "[%timestamp{HH:mm:ss.fff}%] [%appname%] %title%" }.Expand(received);
        Assert.Equal($"[{received.Timestamp:HH:mm:ss.fff}] [Flex Tac] Door {marker} opened", line);
    }
}
