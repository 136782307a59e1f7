/*
 * Event chart settings using the common Hours 24 and Interval 15 defaults, with the granted,
 * denied and alarm series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class EventsTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Granted { get; set; } = true;
		public bool Denied { get; set; } = true;
		public bool Alarms { get; set; } = true;
	}
}
