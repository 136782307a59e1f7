/*
 * Carries a widget's time series of macro counts (total, executed, resumed and no-action) with its
 * Settings. GetHash folds the series into one string from each point's GenerateHash.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class MacrosTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            public DateTimeOffset TimeStamp { get; set; }

            [JsonIgnore]
            public string Argument => this.TimeStamp.DateTime.ToShortTimeString();

            public int Total { get; set; }

            public int Executed { get; set; }

            public int Resumed { get; set; }

            public int NoAction { get; set; }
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

        public Settings.MacrosTimeframe Settings { get; set; } = new();
    }
}
