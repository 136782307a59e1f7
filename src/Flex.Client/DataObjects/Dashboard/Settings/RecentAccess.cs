/*
 * Recent access widget settings: five entries, both granted and denied included, and an initially
 * empty list of selected hardware tree items.
 */
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.DataObjects.Dashboard.Settings;

public class RecentAccess
{
	public bool Granted { get; set; } = true;
	public bool Deny { get; set; } = true;
	public int Count { get; set; } = 5;
	public List<HardwareTreeItem> Hardware { get; set; } = new List<HardwareTreeItem>();
}
