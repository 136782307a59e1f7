/*
 * Sub-controller chart settings with a 24-hour window, interval 15, and the online and offline
 * series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class SubControllerTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Online { get; set; } = true;
		public bool Offline { get; set; } = true;
	}
}
