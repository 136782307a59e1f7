/*
 * Base message holding the fields shared by the derived Axis commands; Station and Tag start at 1,
 * while Site and Duration start at zero.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
	public class AxisBaseMessage : IMessage
	{
		public DateTime? Expires { get; set; }
		public String BackgroundTaskJobId { get; set; }
		public String CorrelationId { get; set; }

		public Int32 Station { get; set; } = 1;
		public Int32 Tag { get; set; } = 1;
		public Int32 Site { get; set; }
		public Guid UniqueKey { get; set; }
		public Int32 Duration { get; set; }
	}
}
