/*
 * Output point chart settings with a 24-hour window, interval 15, and the activated and
 * deactivated series enabled.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings;

public class OutputPointTimeframe
{
	public bool? Fill { get; set; }
	public bool Total { get; set; }
	public int Hours { get; set; } = 24;
	public int Interval { get; set; } = 15;
	public bool Activated { get; set; } = true;
	public bool Deactivated { get; set; } = true;
}
