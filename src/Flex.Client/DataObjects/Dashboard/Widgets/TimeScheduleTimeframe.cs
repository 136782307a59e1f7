/*
 * Time schedule timeframe widget holding its settings and a series of timestamped total, active
 * and inactive counts. GetHash concatenates each dataset's GenerateHash output in enumeration
 * order.
 */
using System.Text;
using Flex.Client.DataObjects.Dashboard.Settings;
using TimeScheduleTimeframeSettings = Flex.Client.DataObjects.Dashboard.Settings.TimeScheduleTimeframe;

namespace Flex.Client.DataObjects.Dashboard.Widgets
{
	public class TimeScheduleTimeframe : IDashboardWidget
	{
		public string Name { get; set; } = null!;
		public string GetHash()
		{
			var builder = new StringBuilder();
			foreach (var alarm in Datasets)
			{
				builder.Append(alarm.GenerateHash());
			}

			return builder.ToString();
		}
		public TimeScheduleTimeframeSettings? Settings { get; set; }
		public IEnumerable<Dataset>? Datasets { get; set; }

		public class Dataset
		{
			public DateTimeOffset TimeStamp { get; set; }
			/// <summary>
			/// Uses the timestamp's clock time without its offset, formatted by the current
			/// culture.
			/// </summary>
			public string? Argument => TimeStamp.DateTime.ToShortTimeString();
			public int Total { get; set; }
			public int Active { get; set; }
			public int InActive { get; set; }
		}
	}
}
