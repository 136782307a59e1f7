/*
 * A message typed "Command.RemovePanel" that names the controller to remove by its UniqueKey, with
 * the shared routing, correlation and expiry fields.
 */
using System;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// Remove the controller from the driver
    /// </summary>
    [OverrideMessageType("Command.RemovePanel")]
    public class RemovePanel : IMessage
    {
		public Guid UniqueKey { get; set; }
		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
