/*
 * Holds an internal widget's time series of total, activated and deactivated counts, plus its
 * Settings. GetHash joins each point's GenerateHash string.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Text;


    internal class OutputPointTimeframe : IDashboardWidget
    {
        public class Dataset
        {
            /// <summary>
            /// A plain DateTime, with no Argument label derived from it.
            /// </summary>
            public DateTime TimeStamp { get; set; }

            public int Total { get; set; }

            public int Activated { get; set; }

            public int Deactivated { get; set; }
        }

        public string Name { get; set; }

        public string GetHash()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this.Datasets)
                sb.Append(item.GenerateHash());
            return sb.ToString();
        }

        public Settings.OutputPointTimeframe Settings { get; set; } = new();

        public IEnumerable<Dataset> Datasets { get; set; } = Array.Empty<Dataset>();
    }
}
