/*
 * Carries a widget's time series of door counts (total, forced, held, closed, granted and denied)
 * per time point, plus its Settings. GetHash reduces the series to one string by joining each
 * point's GenerateHash output.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class DoorTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            public DateTimeOffset TimeStamp { get; set; }

            [JsonIgnore]
            public string Argument => this.TimeStamp.DateTime.ToShortTimeString();

            public int Total { get; set; }

            public int Forced { get; set; }

            public int Held { get; set; }

            public int Closed { get; set; }

            public int Granted { get; set; }

            public int Denied { get; set; }
        }

        public string Name { get; set; }

        public string GetHash()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this.Datasets)
                sb.Append(item.GenerateHash());
            return sb.ToString();
        }

        public IEnumerable<Dataset> Datasets { get; set; }

        public Settings.DoorTimeframe Settings { get; set; } = new();
    }
}
