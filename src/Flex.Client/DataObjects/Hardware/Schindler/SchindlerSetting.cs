/*
 * Plain connection and timing settings for one interface. It holds a name, an IP address and port,
 * a report port, a default master group, and retry, acknowledgement and keep-alive intervals whose
 * names mark them as seconds.
 */
namespace Flex.Client.DataObjects.Hardware.Schindler
{
    public class SchindlerSetting
    {
        public int InterfaceId { get; set; }

        public string Name { get; set; }

        public string IPAddress { get; set; }

        public int Port { get; set; }

        public int DefaultMasterGroup { get; set; }

        public int RetrySeconds { get; set; }

        public int MaxAckSeconds { get; set; }

        public int ImAliveSeconds { get; set; }

        public int ReportPort { get; set; }
    }
}
