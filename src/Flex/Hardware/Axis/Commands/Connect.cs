/*
 * Message carrying a UniqueKey, a Reset flag and routing fields; it does not derive from
 * AxisBaseMessage, so Station and Tag default to zero.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    public class Connect : IMessage
    {
		public Guid UniqueKey { get; set; }
		public Boolean Reset { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
	}
}
