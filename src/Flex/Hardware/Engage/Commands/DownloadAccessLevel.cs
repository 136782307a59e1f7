using System;
using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// Download the access level to the doors; UniqueKey is the access level's key.
    /// </summary>
    [OverrideMessageType("Command.DownloadAccessLevel")]
    public class DownloadAccessLevel : IMessage
    {
        public string[] DoorReferences { get; set; }
        public int UniqueKey { get; set; }
        public DateTime? Expires { get; set; }
        public int Station { get; set; }
        public int Tag { get; set; }
        public string BackgroundTaskJobId { get; set; }
        public string CorrelationId { get; set; }
    }
}
