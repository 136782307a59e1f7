/*
 * Turns an MQTT message into a status notification. The UTF-8 payload is read as JSON into Status,
 * then Type is split at ':' to fill SourceSystem and HardwareType; for example, "0:TimeSchedule"
 * gives 0 and "TimeSchedule".
 */
using Flex.Hardware.Interop;
using MediatR;
using MQTTnet;
using Newtonsoft.Json;
using System.Linq;
using System.Text;

namespace Flex.Hardware.Notifications.Status
{
    public class Message : INotification
    {
        public Message(MqttApplicationMessage message)
        {
            var json = Encoding.UTF8.GetString(message.Payload);
            Status = JsonConvert.DeserializeObject<Interop.Status>(json);
            var parts = Status?.Type?.Split(':');
            // Split always yields at least one part, so this only skips a missing Status or Type;
            // a non-numeric first part leaves SourceSystem unchanged.
            if (parts != null && parts.Any())
            {
                if (int.TryParse(parts[0], out var result))
                {
                    Status.SourceSystem = result;
                }

                if (parts.Length > 1)
                    Status.HardwareType = parts[1];
            }
        }

        /// <summary>
        /// The constructor never sets this, so it stays false unless a caller sets it.
        /// </summary>
        public bool AddOrUpdate { get; set; }
        public Interop.Status Status { get; set; }
    }
}
