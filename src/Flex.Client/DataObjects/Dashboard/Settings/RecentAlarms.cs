/*
 * Recent alarms widget settings: five entries and an initially empty hardware selection.
 */
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.DataObjects.Dashboard.Settings;

public class RecentAlarms
{
	public int Count { get; set; } = 5;
	public List<HardwareTreeItem> Hardware { get; set; } = new List<HardwareTreeItem>();
}
