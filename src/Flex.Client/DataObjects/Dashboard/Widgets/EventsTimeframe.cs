/*
 * Holds widget settings plus a time series of total, granted, denied and alarm counts. GetHash
 * appends each dataset's hash, in order, to produce one string for the series.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class EventsTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // A null Datasets throws; no datasets means an empty hash.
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
        /// Clock time in the stored offset, formatted by the current culture's short pattern. Equal
        /// times on different days produce the same label.
        /// </summary>
        public string Argument => TimeStamp.DateTime.ToShortTimeString();
        public int Total { get; set; }
        public int Granted { get; set; }
        public int Denied { get; set; }
        public int Alarms { get; set; }
    }
    public Settings.EventsTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
