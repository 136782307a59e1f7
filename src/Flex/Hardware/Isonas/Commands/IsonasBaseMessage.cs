using System;
using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// A command for one Isonas controller on the "isonas-system" queue, addressed by its site and ID.
    /// </summary>
    public class IsonasBaseMessage : IMessage
    {
        public DateTime? Expires { get; set; }
        public string BackgroundTaskJobId { get; set; }
        public string CorrelationId { get; set; }
        public int Station { get; set; }
        public int Tag { get; set; }
        public int Site { get; set; }
        public int UniqueKey { get; set; }
        public int Duration { get; set; }
    }
}
