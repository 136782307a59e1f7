/*
 * Input point chart settings using the common Hours 24 and Interval 15 defaults, with the armed,
 * disarmed and fault series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class InputPointTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Armed { get; set; } = true;
		public bool Disarmed { get; set; } = true;
		public bool Faults { get; set; } = true;

	}
}
