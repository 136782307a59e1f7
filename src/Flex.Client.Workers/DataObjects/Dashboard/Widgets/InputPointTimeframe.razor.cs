/*
 * Holds an internal widget's time series of total, armed, disarmed and fault counts, plus its
 * Settings. GetHash joins the GenerateHash strings of all points in order.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;


    internal class InputPointTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            /// <summary>
            /// A plain DateTime rather than DateTimeOffset, and this Dataset has no Argument label,
            /// unlike the other timeframe widgets.
            /// </summary>
            public DateTime TimeStamp { get; set; }

            public int Total { get; set; }

            public int Armed { get; set; }

            public int Disarmed { get; set; }

            public int Faults { get; set; }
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

        public Settings.InputPointTimeframe Settings { get; set; } = new();
    }
}
