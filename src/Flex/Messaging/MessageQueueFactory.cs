using Flex.Messaging.Specification;
using Flex.Mqtt;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Messaging;

/// <summary>
/// The outbound queues are topics of the MQTT broker, named as the queue, sent through the host's
/// managed client.
/// </summary>
public static class MessageQueueFactory
{
    /// <summary>
    /// Set when the host's MQTT client starts.
    /// </summary>
    public static IManagedMqttClient Client { get; set; }

    public static IMessageQueue CreateOutbound(string name)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentNullException(nameof(name));
        if (Client is null)
            throw new InvalidOperationException("No MQTT client has started for the outbound queues.");

        return new MqttMessageQueue(Client, name);
    }

    private class MqttMessageQueue : IMessageQueue
    {
        private readonly IManagedMqttClient _client;
        private readonly string _name;

        public MqttMessageQueue(IManagedMqttClient client, string name)
        {
            _client = client;
            _name = name;
        }

        public void Send(Message message)
        {
            _client.EnqueueAsync(p => p.WithTopic(_name).WithJsonPayload(message)).GetAwaiter().GetResult();
        }
    }
}
