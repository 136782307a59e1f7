using System;
using Flex.Relay;

namespace Flex.Hardware.Engage.Commands
{
    /// <summary>
    /// A command for one Engage device on the "engage-system" queue, addressed by its site and
    /// device reference.
    /// </summary>
    public class EngageBaseMessage : IMessage
    {
        public DateTime? Expires { get; set; }
        public string BackgroundTaskJobId { get; set; }
        public string CorrelationId { get; set; }
        public int Station { get; set; }
        public int Tag { get; set; }
        public int Site { get; set; }
        public string UniqueKey { get; set; }
        public int Duration { get; set; }
    }
}
