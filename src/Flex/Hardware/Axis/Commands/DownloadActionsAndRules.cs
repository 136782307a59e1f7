using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download the actions and rules to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadActionsAndRules")]
    public class DownloadActionsAndRules : IMessage
    {
		public bool SkipVersionCheck { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
