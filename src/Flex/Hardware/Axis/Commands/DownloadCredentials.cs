/*
 * A message typed "Command.DownloadCredentials" that carries no credential list. Its handler sends
 * it with Tag and Station 0, so it applies controller wide.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Download all credentials to the controllers
    /// </summary>
    [OverrideMessageType("Command.DownloadCredentials")]
    public class DownloadCredentials : IMessage
    {
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
