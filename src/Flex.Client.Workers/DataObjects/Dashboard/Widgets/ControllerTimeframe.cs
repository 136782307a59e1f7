/*
 * Carries a dashboard widget's time series of total, online and offline controller counts
 * alongside its Settings object. GetHash concatenates the GenerateHash strings of every point into
 * one value.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;


    public class ControllerTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            public DateTimeOffset TimeStamp { get; set; }

            [JsonIgnore]
            public string Argument => this.TimeStamp.DateTime.ToShortTimeString();

            public int Total { get; set; }

            public int Online { get; set; }

            public int Offline { get; set; }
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

        public Settings.ControllerTimeframe Settings { get; set; } = new();
    }
}
