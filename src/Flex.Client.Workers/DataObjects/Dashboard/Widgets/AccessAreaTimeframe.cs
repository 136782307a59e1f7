/*
 * Holds one dashboard widget's time series of total, active and inactive counts, one Dataset per
 * time point, together with its Settings object. GetHash folds the whole series into a single
 * string built from each point's GenerateHash result.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class AccessAreaTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            public DateTimeOffset TimeStamp { get; set; }

            [JsonIgnore]
            public string Argument => this.TimeStamp.DateTime.ToShortTimeString();

            public int Total { get; set; }

            public int Active { get; set; }

            public int Inactive { get; set; }
        }

        public string Name { get; set; }

        public string GetHash()
        {
            StringBuilder sb = new StringBuilder();
            foreach(var item in this.Datasets)
                sb.Append(item.GenerateHash());
            return sb.ToString();
        }

        public IEnumerable<Dataset> Datasets { get; set; }

        public Settings.AccessAreaTimeframe Settings { get; set; } = new();
    }
}
