/*
 * Holds widget settings and a time series of total, activated and deactivated counts. GetHash
 * concatenates each dataset's hash, in order, into a single string.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class OutputPointTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Datasets must be set; with none, the result is an empty string.
        foreach (var data in Datasets)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();

    }
    public class Dataset
    {
        /// <summary>
        /// A plain DateTime, formatted as stored with no offset conversion.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Current culture's short time pattern, without the date, so labels repeat across days.
        /// </summary>
        public string Argument => TimeStamp.ToShortTimeString();
        public int Total { get; set; }
        public int Activated { get; set; }
        public int Deactivated { get; set; }
       

    }
    public Settings.OutputPointTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
