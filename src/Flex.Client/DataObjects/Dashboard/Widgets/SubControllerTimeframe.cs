/*
 * Sub-controller timeframe widget holding its settings and a series of timestamped total, online
 * and offline counts. GetHash concatenates each dataset's GenerateHash output in enumeration
 * order, so any change in count or order changes it.
 */
using System.Text;
using Flex.Client.DataObjects.Dashboard.Settings;
using SubControllerTimeframeSettings = Flex.Client.DataObjects.Dashboard.Settings.SubControllerTimeframe;

namespace Flex.Client.DataObjects.Dashboard.Widgets
{
	public class SubControllerTimeframe : IDashboardWidget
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
		public SubControllerTimeframeSettings? Settings { get; set; }
		public IEnumerable<Dataset>? Datasets { get; set; }

		public class Dataset
		{
			public DateTimeOffset TimeStamp { get; set; }
			/// <summary>
			/// Uses the timestamp's clock time without its offset, formatted by the current
			/// culture, so 14:30 may show as "2:30 PM" or "14:30".
			/// </summary>
			public string? Argument => TimeStamp.DateTime.ToShortTimeString();
			public int Total { get; set; }
			public int Online { get; set; }
			public int Offline { get; set; }
		}
	}
}
