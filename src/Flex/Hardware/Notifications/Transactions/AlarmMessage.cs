/*
 * Builds an alarm notification from an MQTT message by reading its UTF-8 payload as JSON into
 * Alarm; a payload of JSON null leaves Alarm null.
 */
using Flex.Hardware.DataObjects;
using MediatR;
using MQTTnet;
using Newtonsoft.Json;
using System.Text;

namespace Flex.Hardware.Notifications.Transactions
{
    public class AlarmMessage : INotification
    {
        public AlarmMessage(MqttApplicationMessage message)
        {
            var json = Encoding.UTF8.GetString(message.Payload);
            Alarm = JsonConvert.DeserializeObject<Alarm>(json);
        }

        public Alarm Alarm { get; set; }
    }
}
