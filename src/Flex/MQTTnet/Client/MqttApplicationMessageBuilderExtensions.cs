/*
 * Builds and checks MQTT topics in the relay interop namespace, where each name is prefixed with
 * flex@interop/_relay/!_. The builder and subscription helpers add that prefix before passing the
 * topic on, and IsInteropTopic checks a received topic against the same prefixed form.
 */
using Flex.Mqtt;
using MQTTnet;

using Flex.Relay;
using MediatR;
using System;

namespace MQTTnet.Client
{
    /// <summary>
    /// <see cref="MqttApplicationMessage" /> extension methods
    /// </summary>
    public static class MqttApplicationMessageBuilderExtensions
    {
        public static MqttApplicationMessageBuilder WithInteropTopic(this MqttApplicationMessageBuilder self, string topic)
        {
            return self.WithTopic($"flex@interop/_relay/!_{topic}");
        }

        public static IMqttSubscriptionOptions WithInteropSubscription(this IMqttSubscriptionOptions self, string topic, Func<MqttApplicationMessageReceivedEventArgs, INotification> ctor)
        {
            return self.WithSubscription($"flex@interop/_relay/!_{topic}", ctor);
        }

        /// <summary>
        /// Check if the provided broker topic matches 
        /// </summary>
        public static bool IsInteropTopic(this string brokerTopic, string topic)
        {
            if (string.IsNullOrEmpty(brokerTopic) || string.IsNullOrEmpty(topic))
                return false;

            // The comparison is ordinal and case-sensitive against the full prefixed string, so
            // for topic "status" only "flex@interop/_relay/!_status" matches, and a null or empty
            // argument on either side returns false.
            return string.Equals(brokerTopic, $"flex@interop/_relay/!_{topic}");
        }
    }
}
