using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Have the driver read the controller's settings again
    /// </summary>
    [OverrideMessageType("Command.UpdatePanel")]
    public class UpdatePanel : IMessage
    {
		public Guid UniqueKey { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
