/*
 * Reads dashboard widgets polymorphically: Create gets the parsed JObject and picks the concrete
 * widget type from its "name" value, and properties are then read into that type. Only reading is
 * supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class WidgetJsonCreationConverter : JsonCreationConverter<IDashboardWidget>
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		// Writing widgets through this converter always throws NotSupportedException.
		throw new NotSupportedException();
	}

	protected override IDashboardWidget Create(Type objectType, JObject jObject)
	{
		// The "name" key is required; if it is missing, the indexer returns null and ToString
		// fails rather than falling through to Undefined.
		var type = jObject["name"]!.ToString();
		switch (type)
		{
			case "RecentAccess":
				return new RecentAccess();
			case "RecentAlarms":
				return new RecentAlarms();
			// "System" is the one key that differs from its class name and maps to
			// SystemMonitoring.
			case "System":
				return new SystemMonitoring();
			case "EventsTimeframe":
				return new EventsTimeframe();
			case "DirectCommands":
				return new DirectCommands();
			case "TransactionHistory":
				return new TransactionHistory();
			case "InputPointTimeframe":
				return new InputPointTimeframe();
			case "OutputPointTimeframe":
				return new OutputPointTimeframe();
			case "AccessAreaTimeframe":
				return new AccessAreaTimeframe();
			case "ControllerTimeframe":
				return new ControllerTimeframe();
			case "DoorTimeframe":
				return new DoorTimeframe();
			case "MacrosTimeframe":
				return new MacrosTimeframe();
			case "MonitorPointGroupTimeframe":
				return new MonitorPointGroupTimeframe();
			case "SubControllerTimeframe":
				return new SubControllerTimeframe();
			case "TimeScheduleTimeframe":
				return new TimeScheduleTimeframe();
			case "AuditEvent":
				return new AuditEvent();
			// Any other name, including different casing of a known one, yields Undefined, which
			// keeps the unmatched properties.
			default:
				return new Undefined();
		}
	}
}
