/*
 * Door chart settings. Besides the common Fill, Total, Hours 24 and Interval 15, all five door
 * event series start enabled, and only Fill is nullable.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings
{
	public class DoorTimeframe
	{
		public bool? Fill { get; set; }
		public bool Total { get; set; }
		public int Hours { get; set; } = 24;
		public int Interval { get; set; } = 15;
		public bool Forced { get; set; } = true;
		public bool Held { get; set; } = true;
		public bool Closed { get; set; } = true;
		public bool Granted { get; set; } = true;
		public bool Denied { get; set; } = true;
	}
}
