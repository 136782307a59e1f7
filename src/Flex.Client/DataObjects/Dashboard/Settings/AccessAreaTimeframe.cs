/*
 * Access area chart settings with a 24-hour window, interval 15, and the active and inactive
 * series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class AccessAreaTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Active { get; set; } = true;
		public bool InActive { get; set; } = true;
	}
}
