using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

namespace Flex.Mqtt;

public static class ManagedMqttClientExtensions
{
    /// <summary>
    /// Queues the message that the builder makes; the client sends it once it is connected.
    /// </summary>
    public static Task EnqueueAsync(this IManagedMqttClient self, Func<MqttApplicationMessageBuilder, MqttApplicationMessageBuilder> builder)
    {
        return self.EnqueueAsync(builder(new MqttApplicationMessageBuilder()).Build());
    }

    public static Task EnqueueAsync(this IManagedMqttClient self, Action<MqttApplicationMessageBuilder> builder)
    {
        var message = new MqttApplicationMessageBuilder();
        builder(message);
        return self.EnqueueAsync(message.Build());
    }
}
