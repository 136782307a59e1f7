/*
 * Holds the hardware items currently selected for alarms.
 */
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.Services;

public class DashboardProvider
{
    public List<HardwareTreeItem> SelectedAlarmItems { get; set; } = new();
}
