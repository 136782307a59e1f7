using Flex.Messaging.Specification;
using MediatR;
using MQTTnet;
using MQTTnet.Packets;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Flex.Relay.Messages
{
    /// <summary>
    /// a message bound to a topic - should be wrapped in a Notification and serialized as JSON along a topic
    /// </summary>
    public class RelayQueueMessage : INotification
    {
        /// <summary>
        /// The payload is read as UTF-8 JSON; Target stays a string here, unlike the Guid in
        /// DriverMessage.
        /// </summary>
        public RelayQueueMessage(MqttApplicationMessage message) //satisfies IMediator
        {
            var raw = Encoding.UTF8.GetString(message.Payload);
            // JSON fields that are absent leave the property null.
            JsonConvert.PopulateObject(raw, this);
        }

        public string Target { get; set; }

        public JToken Message { get; set; }
    }

}
