using Flex.Messaging.Specification;
using MediatR;
using MQTTnet;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace Flex.Relay.Messages
{
    /// <summary>
    /// a message bound to a topic - should be wrapped in a Notification and serialized as JSON along a topic
    /// </summary>
    public class DriverMessage : INotification
    {
        /// <summary>
        /// Constructor that takes a broker message, so the subscription factory can build the
        /// notification.
        /// </summary>
        public DriverMessage(MqttApplicationMessage message) //satisfies IMediator
        {
            var raw = Encoding.UTF8.GetString(message.Payload);
            // Fills Target and Message from matching JSON fields; fields that are absent keep
            // their defaults, e.g. Guid.Empty for Target.
            JsonConvert.PopulateObject(raw, this);
        }

        public Guid Target { get; set; }
        public JToken Message { get; set; }
    }
}
