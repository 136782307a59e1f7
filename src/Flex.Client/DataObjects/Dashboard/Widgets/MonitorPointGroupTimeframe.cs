/*
 * Widget data made of settings and a time series of total, active and inactive counts. GetHash
 * joins each dataset's hash in enumeration order into one string.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class MonitorPointGroupTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // A null Datasets throws; an empty one yields an empty hash.
        foreach (var data in Datasets)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();

    }
    public class Dataset
    {
        public DateTimeOffset TimeStamp { get; set; }
        /// <summary>
        /// Label is the short time in the stored offset under the current culture, e.g. 07:00
        /// +01:00 gives "07:00" under HH:mm.
        /// </summary>
        public string Argument => TimeStamp.DateTime.ToShortTimeString();
        public int Total { get; set; }
        public int Active { get; set; }
        public int InActive { get; set; }
    }
    public Settings.MonitorPointGroupTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
