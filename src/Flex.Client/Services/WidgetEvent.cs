/*
 * Carries a set of dashboard widgets with the hardware type and key they concern.
 */
using Flex.Client.DataObjects.Dashboard.Widgets;

namespace Flex.Client.Services
{
	public class WidgetEvent
	{
		public IDashboardWidget[]? Widgets { get; set; }

		public string? HardwareType { get; set; }

		public Guid? UniqueKey { get; set; }

	}
}
