/*
 * Holds an internal widget's time series of total, granted, denied and alarm counts, one Dataset
 * per time point, with its Settings. GetHash concatenates every point's GenerateHash string into
 * one value.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class EventsTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            public DateTimeOffset TimeStamp { get; set; }

            [JsonIgnore]
            public string Argument => this.TimeStamp.DateTime.ToShortTimeString();

            public int Total { get; set; }

            public int Granted { get; set; }

            public int Denied { get; set; }

            public int Alarms { get; set; }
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

        public Settings.EventsTimeframe Settings { get; set; } = new();
    }
}
