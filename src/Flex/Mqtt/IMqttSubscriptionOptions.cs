using MediatR;
using MQTTnet;

namespace Flex.Mqtt;

/// <summary>
/// The topics a host subscribes to on the broker, each with the constructor of the notification that
/// a message received on it becomes.
/// </summary>
public interface IMqttSubscriptionOptions
{
    /// <summary>
    /// The topic may hold the broker's wildcards ('+' one level, '#' the rest).
    /// </summary>
    IMqttSubscriptionOptions WithSubscription(string topic, Func<MqttApplicationMessageReceivedEventArgs, INotification> ctor);
}
