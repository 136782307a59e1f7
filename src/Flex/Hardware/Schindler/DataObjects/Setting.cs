/*
 * Plain data holder for one interface's connection settings: its address and ports, a default
 * master group, and timing values given in seconds.
 */
namespace Flex.Hardware.Schindler.DataObjects
{
    public class Setting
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
