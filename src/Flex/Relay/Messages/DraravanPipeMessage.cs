using Flex.Messaging.Specification;
using MediatR;
using MQTTnet;
using Newtonsoft.Json;
using System.Text;


namespace Flex.Relay.Messages
{
    /// <summary>
    /// a DNAPIPE message bound to a topic - should be wrapped in a Notification and serialized as JSON along a topic
    /// </summary>
    public class DraravanPipeMessage : INotification
    {
        public DraravanPipeMessage(MqttApplicationMessage message) //satisfies IMediator
        {
            // The payload is read as UTF-8 JSON; malformed JSON makes the constructor throw.
            var raw = Encoding.UTF8.GetString(message.Payload);
            // A payload of literal null leaves Message null.
            this.Message = JsonConvert.DeserializeObject<Flex.Messaging.Specification.Message>(raw);
        }

        public Message Message { get; set; }
    }
}
