using System.Buffers;
using System.IO.Pipes;
using System.Text;
using DraravanDriverStandIn;
using Flex.Mqtt;
using Flex.Relay;
using Flex.Relay.Services.Abstractions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Extensions.ManagedClient;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The main server with its relay, on the in-process test server, its own driver pipe, mosquitto
/// (127.0.0.1:1883) and PostgreSQL.
/// </summary>
public class RelayHost : IAsyncLifetime
{
    /// <summary>
    /// A new GUID per host keeps this pipe apart from any other host running at the same time, such
    /// as the other test class's fixture.
    /// </summary>
    public string PipeName { get; } = $"relay-test-{Guid.NewGuid():N}";

    public IServiceProvider Services { get; private set; }

    private WebHostServiceFactory _factory;

    /// <summary>
    /// Starts the host with the pipe name passed as a command-line-style configuration override. It
    /// then polls up to 100 times at 100 ms, about ten seconds, for the managed MQTT client to
    /// connect, and waits a further 500 ms before any test publishes.
    /// </summary>
    public async Task InitializeAsync()
    {
        // Points the current directory at the test output folder, so paths the host resolves
        // relative to it are found there.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        // The filter records app.ApplicationServices when the request pipeline is built, which
        // happens during StartAsync.
        var capture = new CaptureServices();
        _factory = new WebHostServiceFactory(new[] { $"--Relay:PipeName={PipeName}" },
            builder => builder.UseTestServer().ConfigureServices(p => p.AddSingleton<IStartupFilter>(capture)));
        await _factory.StartAsync();
        // Read only after StartAsync; before the pipeline is built, capture.Services is still
        // null.
        Services = capture.Services;
        // The relay's subscriptions are made once its client is connected.
        var client = Services.GetRequiredService<IManagedMqttClient>();
        // If the client never connects, the loop just ends and no exception is raised here; tests
        // then fail on their own ten-second waits.
        for (var i = 0; i < 100 && !client.IsConnected; i++)
            await Task.Delay(100);
        await Task.Delay(500);
    }

    public Task DisposeAsync()
    {
        // Stop is synchronous, so an already-completed task is returned.
        _factory.Stop();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Wraps the pipeline configuration: it stores the root provider, then calls next so the rest
    /// of the configuration runs unchanged.
    /// </summary>
    private sealed class CaptureServices : IStartupFilter
    {
        public IServiceProvider Services { get; private set; }

        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            Services = app.ApplicationServices;
            next(app);
        };
    }
}

/// <summary>
/// The driver's side of the relay's pipe, on a host of its own: the relay holds no status when the
/// driver connects.
/// </summary>
public class RelayPipeTests : IClassFixture<RelayHost>
{
    private readonly RelayHost _host;

    public RelayPipeTests(RelayHost host)
    {
        _host = host;
    }

    /// <summary>
    /// Acts as the driver: connects to the relay's pipe, answers the relay's first request with one
    /// Status line for a fresh key, and expects that status both on the key's broker topic and in
    /// IStatusProvider.
    /// </summary>
    [Fact]
    public async Task DriverStatusOnThePipeReachesTheStatusProviderAndTheBroker()
    {
        var key = Guid.NewGuid().ToString();
        // Subscribing before the pipe connects means the publication caused by the status line
        // can't be missed; the random key keeps earlier runs' retained messages off this topic.
        await using var broker = await RelayTests.SubscribeAsync($"flex/0/Door/{key}/status");
        await using var pipe = new NamedPipeClientStream(".", _host.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        // Throws TimeoutException after 10000 ms if the relay's pipe server isn't listening.
        await pipe.ConnectAsync(10000);
        // Messages are line-delimited JSON; AutoFlush sends each written line at once, so the
        // relay reads it without waiting for a buffer to fill.
        using var reader = new StreamReader(pipe);
        await using var writer = new StreamWriter(pipe) { AutoFlush = true };

        // On connecting, the relay (holding no status yet) asks the driver for all of them.
        var request = JObject.Parse(await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal("ControllerStatus", (string)request["MessageType"]);

        // Doubled braces are literal braces in the interpolated string, and only key is
        // substituted. Per the assertions below, sourceSystem 0 with hardwareType Door comes out
        // as type "0:Door", and mode 5 reaches both the broker message and the stored status.
        await writer.WriteLineAsync($"{{\"Version\":1,\"Message\":\"Status\",\"Source\":\"DRARAVANDrvr32\",\"Data\":{{\"sourceSystem\":0,\"hardwareType\":\"Door\",\"uniqueKey\":\"{key}\",\"mode\":5}}}}");

        var published = await broker.NextAsync(p => true);
        Assert.Equal("0:Door", (string)published["type"]);
        Assert.Equal(5, (int)published["mode"]);
        var status = _host.Services.GetRequiredService<IStatusProvider>().GetByUniqueKey(key);
        Assert.Equal(5, (int)status.AdditionalData()["mode"]);
        // An empty retained publish removes the status the relay left on the broker, so later
        // subscribers to this topic don't receive it.
        await broker.ClearRetainedAsync();
    }
}

public class RelayTests : IClassFixture<RelayHost>
{
    private const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=DRARAVAN;Username=flex;Password=flex";
    private readonly RelayHost _host;

    public RelayTests(RelayHost host)
    {
        _host = host;
    }

    /// <summary>
    /// The cases show an exact, case-sensitive match on the prefix plus the topic. "!_driver"
    /// matches "driver", but "!_Driver" does not, nor does a different topic. An empty broker
    /// topic, or an empty topic after the bare prefix, gives false.
    /// </summary>
    [Theory]
    [InlineData("flex@interop/_relay/!_driver", "driver", true)]
    [InlineData("flex@interop/_relay/!_driver", "queue", false)]
    [InlineData("flex@interop/_relay/!_Driver", "driver", false)]
    [InlineData("flex/0/Door/1/status", "flex/0/Door/1/status", false)]
    [InlineData("", "driver", false)]
    [InlineData("flex@interop/_relay/!_", "", false)]
    public void InteropTopicMatchesOnlyTheWholePrefixedTopic(string brokerTopic, string topic, bool expected)
    {
        Assert.Equal(expected, brokerTopic.IsInteropTopic(topic));
    }

    /// <summary>
    /// Sends through the relay's own managed client to a random queue name. The subscriber expects
    /// MessageType to come from the OverrideMessageType attribute and the properties to sit under
    /// "Params".
    /// </summary>
    [Fact]
    public async Task QueuedCommandGoesOutOnTheVendorQueue()
    {
        var target = $"relay-test-queue-{Guid.NewGuid():N}";
        await using var broker = await SubscribeAsync(target);

        await _host.Services.GetRequiredService<IManagedMqttClient>()
            .EnqueueAsync(p => p.SendQueueMessage(target, new ProbeCommand { CorrelationId = "probe-1" }));

        var message = await broker.NextAsync(p => true);
        Assert.Equal("Command.Probe", (string)message["MessageType"]);
        Assert.Equal("probe-1", (string)message["Params"]["CorrelationId"]);
    }

    [Fact]
    public async Task DoorModeRowBecomesTheStandInDriversStatus()
    {
        // Next's upper bound is exclusive, so sites fall in 20000–29999, one random site per run
        // to keep these rows apart.
        var site = Random.Shared.Next(20000, 30000);
        var controllerKey = Guid.NewGuid();
        var doorKey = Guid.NewGuid();
        // All three inserts run as one command: a controller, a door with default mode 3, and one
        // hardware-control row whose status column starts at 0. The test expects the driver's poll
        // to report 1, the door's status to be published with mode 4, and that column to become 1.
        await ExecuteAsync("INSERT INTO dbo.\"Controllers\" (\"Site\", \"Controller\", \"PollDelay\", \"UniqueKey\") VALUES (@site, 1, 100, @controller);"
            + "INSERT INTO dbo.\"Doors\" (\"Site\", \"SSP\", \"DoorID\", \"Description\", \"DistributionMask\", \"DefaultMode\", \"UniqueKey\") VALUES (@site, 1, 1, 'Relay test door', 255, 3, @door);"
            + "INSERT INTO dbo.\"DRARAVANHardwareControl\" (\"DRARAVANSite\", \"DNASSP\", \"CommandOrder\", \"DRARAVANCommand\", \"DRARAVANStation\", \"VariableQty\", \"DRARAVANVariable1\", \"DRARAVANVariable2\", \"DRARAVANVariable3\", \"DRARAVANVariable4\", \"DRARAVANVariable5\", \"DRARAVANVariable6\", \"DRARAVANVariable7\", \"DRARAVANVariable8\", \"DRARAVANVariable9\", \"DRARAVANStringData\", \"DateSent\", \"DateRequested\", \"RequestedBy\", \"DRARAVANStatus\") "
            + "VALUES (@site, 1, 0, 308, 0, 0, 1, 1, 4, 0, 0, 0, 0, -1, 0, '', now(), now(), 'relay test', 0)",
            site, controllerKey, doorKey);
        // The finally clause removes the rows even when an assertion fails, and it also clears any
        // Transactions rows for the site.
        try
        {
            await using var broker = await SubscribeAsync($"flex/0/Door/{doorKey}/status");
            await using var driver = new Driver(ConnectionString, _host.PipeName, site);
            await driver.ConnectAsync(CancellationToken.None);

            Assert.Equal(1, await driver.PollAsync(CancellationToken.None));

            // The first status (its default mode) may come before, when the relay asks for all of them.
            var published = await broker.NextAsync(p => (int)p["mode"] == 4);
            Assert.Null((string)published["parentKey"]);
            // If no row matched, the scalar would be null and Convert.ToInt32 would give 0, so
            // this also proves the row still exists.
            Assert.Equal(1, await ScalarAsync("SELECT \"DRARAVANStatus\" FROM dbo.\"DRARAVANHardwareControl\" WHERE \"DRARAVANSite\" = @site", site));
            await broker.ClearRetainedAsync();
        }
        finally
        {
            await ExecuteAsync("DELETE FROM dbo.\"DRARAVANHardwareControl\" WHERE \"DRARAVANSite\" = @site; DELETE FROM dbo.\"Transactions\" WHERE \"Site\" = @site; DELETE FROM dbo.\"Doors\" WHERE \"Site\" = @site; DELETE FROM dbo.\"Controllers\" WHERE \"Site\" = @site", site, controllerKey, doorKey);
        }
    }

    /// <summary>
    /// Supplies the "Command.Probe" MessageType that QueuedCommandGoesOutOnTheVendorQueue asserts.
    /// </summary>
    [OverrideMessageType("Command.Probe")]
    private class ProbeCommand : IMessage
    {
        public string CorrelationId { get; set; }
    }

    /// <summary>
    /// Opens its own connection per call, with no transaction. Site, controller and door are always
    /// bound, even when a statement uses only some of them.
    /// </summary>
    private static async Task ExecuteAsync(string sql, int site, Guid controller, Guid door)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        command.Parameters.AddWithValue("site", site);
        command.Parameters.AddWithValue("controller", controller);
        command.Parameters.AddWithValue("door", door);
        await command.ExecuteNonQueryAsync();
    }

    private static async Task<int> ScalarAsync(string sql, int site)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        command.Parameters.AddWithValue("site", site);
        return Convert.ToInt32(await command.ExecuteScalarAsync());
    }

    /// <summary>
    /// Returns only after connecting and subscribing, so every later publication, and any retained
    /// message on the topic, lands in the channel.
    /// </summary>
    internal static async Task<Subscriber> SubscribeAsync(string topic)
    {
        var subscriber = new Subscriber(topic);
        await subscriber.StartAsync();
        return subscriber;
    }

    /// <summary>
    /// A client of the broker that takes the messages of one topic.
    /// </summary>
    internal sealed class Subscriber : IAsyncDisposable
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly string _topic;

        public Subscriber(string topic)
        {
            _topic = topic;
            // The handler skips empty payloads, such as the retained-clearing publish this client
            // sends to its own topic, because JObject.Parse would reject them.
            _client.ApplicationMessageReceivedAsync += e =>
            {
                if (e.ApplicationMessage.Payload.Length > 0)
                    _received.Writer.TryWrite(JObject.Parse(Encoding.UTF8.GetString(e.ApplicationMessage.Payload.ToArray())));
                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// Unbounded and ordered, so messages that arrive before a test calls NextAsync are kept
        /// rather than lost.
        /// </summary>
        private readonly System.Threading.Channels.Channel<JObject> _received = System.Threading.Channels.Channel.CreateUnbounded<JObject>();

        /// <summary>
        /// The next message that matches, within ten seconds.
        /// </summary>
        public async Task<JObject> NextAsync(Func<JObject, bool> match)
        {
            // The ten seconds cover the whole call, not each message: non-matching messages use up
            // the same budget. On expiry, ReadAsync throws OperationCanceledException.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            while (true)
            {
                var message = await _received.Reader.ReadAsync(timeout.Token);
                if (match(message))
                    return message;
            }
        }

        public async Task StartAsync()
        {
            await _client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
            await _client.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter(_topic).Build());
        }

        /// <summary>
        /// Removes the retained status that the test left on the broker.
        /// </summary>
        public Task ClearRetainedAsync()
        {
            // A retained message with no payload, published to the subscribed topic.
            return _client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(_topic).WithRetainFlag().Build());
        }

        /// <summary>
        /// Disconnects from the broker before releasing the client.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await _client.DisconnectAsync();
            _client.Dispose();
        }
    }
}
