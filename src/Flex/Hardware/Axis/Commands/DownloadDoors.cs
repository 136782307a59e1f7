/*
 * A message typed "Command.DownloadDoors" with a SkipVersionCheck flag, alongside the shared
 * routing, correlation and optional expiry fields.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download the doors to the controller
    /// </summary>
    [OverrideMessageType("Command.DownloadDoors")]
    public class DownloadDoors : IMessage
    {
		public bool SkipVersionCheck { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
