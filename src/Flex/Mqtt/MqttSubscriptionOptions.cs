/*
 * Holds topic filters paired with functions that turn a received message into a notification;
 * Topics yields each filter once for subscribing, while Notifications builds one notification per
 * matching pair.
 */
using MediatR;
using MQTTnet;

namespace Flex.Mqtt;

public class MqttSubscriptionOptions : IMqttSubscriptionOptions
{
    private readonly List<KeyValuePair<string, Func<MqttApplicationMessageReceivedEventArgs, INotification>>> _subscriptions = new();

    public IEnumerable<string> Topics => _subscriptions.Select(p => p.Key).Distinct();

    public IMqttSubscriptionOptions WithSubscription(string topic, Func<MqttApplicationMessageReceivedEventArgs, INotification> ctor)
    {
        _subscriptions.Add(new(topic, ctor));
        return this;
    }

    /// <summary>
    /// The notifications of every subscription whose topic filter matches the message's topic.
    /// </summary>
    public IEnumerable<INotification> Notifications(MqttApplicationMessageReceivedEventArgs received)
    {
        // The result is lazy, so each constructor runs only when it is enumerated, and a topic
        // added twice yields two notifications.
        return _subscriptions
            .Where(p => MqttTopicFilterComparer.Compare(received.ApplicationMessage.Topic, p.Key) == MqttTopicFilterCompareResult.IsMatch)
            .Select(p => p.Value(received));
    }
}
