/*
 * Macro chart settings using the common Hours 24 and Interval 15 defaults, with the executed,
 * resumed and no-action series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class MacrosTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Executed { get; set; } = true;
		public bool Resumed { get; set; } = true;
		public bool NoAction { get; set; } = true;
	}
}
