/*
 * Message with a SkipVersionCheck flag and routing fields; it implements IMessage directly, so it
 * has no UniqueKey, Site or Duration, and Station and Tag default to zero.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    [OverrideMessageType("Command.DownloadAccessLevels")]
    public class DownloadAccessLevels : IMessage
    {
        public DateTime? Expires { get; set; }
        public int Station { get; set; }
        public int Tag { get; set; }
        public bool SkipVersionCheck { get; set; }
        public string BackgroundTaskJobId { get; set; }
        public string CorrelationId { get; set; }
    }
}
