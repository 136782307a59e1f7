/*
 * Recent alarms dashboard widget pairing its alarm list with its settings, which start as a fresh
 * default instance.
 */
using System.Text;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Dashboard.Settings;
using RecentAlarmsSettings = Flex.Client.DataObjects.Dashboard.Settings.RecentAlarms;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class RecentAlarms : IDashboardWidget
{
	public string Name { get; set; } = null!;
	public string GetHash()
	{
		// Concatenates each alarm's GenerateHash output in enumeration order, so reordering alarms
		// changes the result, and an empty list gives "".
		var builder = new StringBuilder();
		foreach (var alarm in Alarms)
		{
			builder.Append(alarm.GenerateHash());
		}

		return builder.ToString();
	}
	public IEnumerable<Alarm>? Alarms { get; set; }
	public RecentAlarmsSettings? Settings { get; set; } = new RecentAlarmsSettings();
}
