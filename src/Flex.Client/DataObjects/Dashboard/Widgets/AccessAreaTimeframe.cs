/*
 * Holds one dashboard widget's chart data: its settings and a time series of counts. GetHash joins
 * each dataset's hash, in enumeration order, into one string, so a change in any dataset changes
 * the result.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class AccessAreaTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Datasets must be set before this runs, because a null collection throws here. An empty
        // series gives an empty string.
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
        /// Label for the point's clock time in its own offset, formatted with the current culture's
        /// short time pattern. For example 14:05 +02:00 gives "14:05" under an HH:mm culture. The
        /// date is dropped, so the same time on two days gets the same label.
        /// </summary>
        public string Argument => TimeStamp.DateTime.ToShortTimeString();
        public int Total { get; set; }
        public int Active { get; set; }
        public int InActive { get; set; }
    }
    public Settings.AccessAreaTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
