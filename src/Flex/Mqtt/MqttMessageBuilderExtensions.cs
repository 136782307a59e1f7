using System.Reflection;
using Flex.Messaging.Specification;
using Flex.Relay;
using MQTTnet;
using MQTTnet.Client;
using Newtonsoft.Json;

namespace Flex.Mqtt;

public static class MqttMessageBuilderExtensions
{
    public static MqttApplicationMessageBuilder WithJsonPayload<T>(this MqttApplicationMessageBuilder self, T payload)
    {
        return self.WithPayload(JsonConvert.SerializeObject(payload));
    }

    /// <summary>
    /// A message for the DRARAVAN driver of one site: the relay whose site key is the target hands it on.
    /// </summary>
    public static MqttApplicationMessageBuilder SendDriverMessage<T>(this MqttApplicationMessageBuilder self, Guid site, T message)
    {
        return self.WithInteropTopic("driver").WithJsonPayload(new { Target = site, Message = message });
    }

    /// <summary>
    /// A message for a vendor's outbound queue (target), typed by the message's OverrideMessageType
    /// or else its class name; the relay hands it on to that queue.
    /// </summary>
    public static MqttApplicationMessageBuilder SendQueueMessage<T>(this MqttApplicationMessageBuilder self, string target, T message)
    {
        var type = message.GetType();
        var queued = new Message
        {
            MessageType = type.GetCustomAttribute<OverrideMessageTypeAttribute>()?.MessageType ?? type.Name,
            Params = message
        };
        return self.WithInteropTopic("queue").WithJsonPayload(new { Target = target, Message = queued });
    }
}
