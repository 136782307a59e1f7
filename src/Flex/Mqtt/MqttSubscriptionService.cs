using Flex.Messaging;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Packets;

namespace Flex.Mqtt;

/// <summary>
/// Connects the host's managed client to the broker, subscribes its topics and publishes each
/// received message as the notification of the subscriptions that match its topic.
/// </summary>
public class MqttSubscriptionService : IHostedService
{
    private readonly IManagedMqttClient _client;
    private readonly MqttSettings _settings;
    private readonly MqttSubscriptionOptions _subscriptions;
    private readonly IServiceScopeFactory _scopes;
    private readonly ISession _logger;

    public MqttSubscriptionService(IManagedMqttClient client, IOptions<MqttSettings> settings, IOptions<MqttSubscriptionOptions> subscriptions, IServiceScopeFactory scopes, ISession<MqttSubscriptionService> logger)
    {
        _client = client;
        _settings = settings.Value;
        _subscriptions = subscriptions.Value;
        _scopes = scopes;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _client.ApplicationMessageReceivedAsync += Received;
        await _client.SubscribeAsync(_subscriptions.Topics.Select(p => new MqttTopicFilterBuilder().WithTopic(p).Build()));
        await _client.StartAsync(new ManagedMqttClientOptions
        {
            ClientOptions = new MqttClientOptionsBuilder().WithTcpServer(_settings.Server, _settings.Port).Build()
        });
        MessageQueueFactory.Client = _client;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _client.ApplicationMessageReceivedAsync -= Received;
        return _client.StopAsync();
    }

    private async Task Received(MqttApplicationMessageReceivedEventArgs received)
    {
        try
        {
            foreach (var notification in _subscriptions.Notifications(received).ToList())
            {
                using var scope = _scopes.CreateScope();
                await scope.ServiceProvider.GetRequiredService<IPublisher>().Publish(notification);
            }
        }
        catch (Exception ex)
        {
            // A message that no notification can be made of, or a failing handler, is logged; the
            // client goes on with the next message.
            _logger.LogString(Level.Warning, "Topic", received.ApplicationMessage.Topic);
            _logger.LogException(nameof(Received), ex);
        }
    }
}
