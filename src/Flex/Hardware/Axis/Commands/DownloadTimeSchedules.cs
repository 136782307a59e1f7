using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download the time schedules to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadTimeSchedules")]
    public class DownloadTimeSchedules : IMessage
    {
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
