// Stand-in for MQTTnet.Extensions.ManagedClient (not served for MQTTnet 5): keeps one MQTTnet 5 client
// connected, re-subscribes after each reconnect and sends the queued messages once connected.
using System.Collections.Concurrent;
using MQTTnet.Packets;

namespace MQTTnet.Extensions.ManagedClient
{
    public interface IManagedMqttClient : IDisposable
    {
        bool IsConnected { get; }

        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        Task StartAsync(ManagedMqttClientOptions options);

        Task StopAsync();

        Task EnqueueAsync(MqttApplicationMessage applicationMessage);

        Task SubscribeAsync(IEnumerable<MqttTopicFilter> topicFilters);
    }

    public class ManagedMqttClientOptions
    {
        public MqttClientOptions ClientOptions { get; set; }

        public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
    }

    public class ManagedMqttClient : IManagedMqttClient
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly BlockingCollection<MqttApplicationMessage> _queue = new();
        private readonly ConcurrentDictionary<string, MqttTopicFilter> _subscriptions = new();
        private CancellationTokenSource _stop;
        private Task _connection;
        private Task _sender;

        public ManagedMqttClient()
        {
            _client.ApplicationMessageReceivedAsync += e => ApplicationMessageReceivedAsync?.Invoke(e) ?? Task.CompletedTask;
        }

        public bool IsConnected => _client.IsConnected;

        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public Task StartAsync(ManagedMqttClientOptions options)
        {
            // A second StartAsync just replaces the token and starts another pair of loops;
            // MQTTnet's managed client throws InvalidOperationException when it is already
            // started.
            _stop = new CancellationTokenSource();
            _connection = Task.Run(() => KeepConnectedAsync(options, _stop.Token));
            _sender = Task.Run(() => SendQueuedAsync(_stop.Token));
            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            _stop?.Cancel();
            await Task.WhenAll(new[] { _connection, _sender }.Where(p => p is not null)).ContinueWith(_ => { });
            if (_client.IsConnected)
                await _client.DisconnectAsync();
        }

        public Task EnqueueAsync(MqttApplicationMessage applicationMessage)
        {
            ArgumentNullException.ThrowIfNull(applicationMessage);
            _queue.Add(applicationMessage);
            return Task.CompletedTask;
        }

        public async Task SubscribeAsync(IEnumerable<MqttTopicFilter> topicFilters)
        {
            var filters = topicFilters.ToList();
            foreach (var filter in filters)
                _subscriptions[filter.Topic] = filter;
            // Here the SUBSCRIBE goes out at once and a broker failure reaches the caller; the
            // managed client only records the filter and leaves sending it to its background loop.
            if (_client.IsConnected)
                await SubscribeAsync(filters, CancellationToken.None);
        }

        private async Task SubscribeAsync(IEnumerable<MqttTopicFilter> filters, CancellationToken cancellationToken)
        {
            var options = new MqttClientSubscribeOptions();
            options.TopicFilters.AddRange(filters);
            if (options.TopicFilters.Count > 0)
                await _client.SubscribeAsync(options, cancellationToken);
        }

        private async Task KeepConnectedAsync(ManagedMqttClientOptions options, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (!_client.IsConnected)
                    {
                        await _client.ConnectAsync(options.ClientOptions, cancellationToken);
                        await SubscribeAsync(_subscriptions.Values, cancellationToken);
                    }
                    await Task.Delay(TimeSpan.FromMilliseconds(250), cancellationToken);
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception)
                {
                    // The broker is not reachable: try again after the delay, as the managed client does.
                    try { await Task.Delay(options.AutoReconnectDelay, cancellationToken); }
                    catch (OperationCanceledException) { break; }
                }
            }
        }

        private async Task SendQueuedAsync(CancellationToken cancellationToken)
        {
            try
            {
                foreach (var message in _queue.GetConsumingEnumerable(cancellationToken))
                {
                    while (true)
                    {
                        try
                        {
                            if (_client.IsConnected)
                            {
                                await _client.PublishAsync(message, cancellationToken);
                                break;
                            }
                        }
                        catch (Exception) when (!cancellationToken.IsCancellationRequested)
                        {
                            // Sent again once the connection is back.
                        }
                        await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void Dispose()
        {
            _stop?.Cancel();
            _client.Dispose();
        }
    }
}
