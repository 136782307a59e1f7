/*
 * Message carrying a panel UniqueKey, a PanelType number, Reset and Connect flags, and routing
 * fields; it implements IMessage directly, so Station and Tag default to zero.
 */
using System;
using System.ComponentModel;
using Flex.Relay;

namespace Flex.Hardware.Axis.Commands
{
    [OverrideMessageType("Command.AddPanel")]
    public class AddPanel : IMessage
    {
		public Guid UniqueKey { get; set; }
		public int PanelType { get; set; }
		public Boolean Reset { get; set; }

		/// <summary>
		/// DefaultValue only records metadata, so a newly constructed instance still holds false
		/// unless whatever reads the attribute applies it.
		/// </summary>
		[DefaultValue(true)]
		public Boolean Connect { get; set; }

		public DateTime? Expires { get; set; }

		public Int32 Station { get; set; }
		public Int32 Tag { get; set; }
		public string BackgroundTaskJobId { get; set; }
		public string CorrelationId { get; set; }
    }
}
