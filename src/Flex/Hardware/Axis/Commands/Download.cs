/*
 * Message with a Reset flag and routing fields but no UniqueKey of its own; Station and Tag
 * default to zero here.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    [OverrideMessageType("Command.Download")]
    public class Download : IMessage {
		public Boolean Reset { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
	}
}
