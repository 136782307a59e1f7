/*
 * Holds a widget's settings and a time series of total, online and offline counts. GetHash strings
 * each dataset's hash together, in enumeration order, into one value for the whole series.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class ControllerTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Datasets must be non-null here; with no datasets the hash is an empty string.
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
        /// Short time in the current culture, taken from the offset's own clock time. The date part
        /// is lost, so points a day apart share a label.
        /// </summary>
        public string Argument => TimeStamp.DateTime.ToShortTimeString();
        public int Total { get; set; }
        public int Online { get; set; }
        public int Offline { get; set; }
    }
    public Settings.ControllerTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
