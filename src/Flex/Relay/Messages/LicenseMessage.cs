/*
 * An empty notification that LicenseWatch publishes; both constructors produce the same object.
 */
using MediatR;
using MQTTnet;
using Newtonsoft.Json;

namespace Flex.Relay.Messages
{
    public class LicenseMessage : INotification
    {
        public LicenseMessage()
        {

        }

        public LicenseMessage(MqttApplicationMessage message) //satisfies IMediator
        {
            //empty notification
        }
    }
}
