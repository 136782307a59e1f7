/*
 * Builds an event notification from an MQTT message by reading its UTF-8 payload as JSON into
 * Event; a payload of JSON null leaves Event null.
 */
using Flex.Hardware.DataObjects;
using MediatR;
using MQTTnet;
using Newtonsoft.Json;
using System.Text;

namespace Flex.Hardware.Notifications.Transactions
{
    public class EventMessage : INotification
    {
        public EventMessage(MqttApplicationMessage message)
        {
            var json = Encoding.UTF8.GetString(message.Payload);
            Event = JsonConvert.DeserializeObject<Event>(json);
        }

        public Event Event { get; set; }
    }
}
