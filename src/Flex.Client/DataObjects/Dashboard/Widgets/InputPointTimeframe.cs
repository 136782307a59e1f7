/*
 * Widget data of settings plus a time series of total, armed, disarmed and fault counts. GetHash
 * joins each dataset's hash in enumeration order.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class InputPointTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Requires a non-null Datasets; an empty series hashes to an empty string.
        foreach (var data in Datasets)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();

    }
    public class Dataset
    {
        /// <summary>
        /// A plain DateTime, so the label uses the value as stored and has no offset to strip.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Short time in the current culture, e.g. 18:45 gives "6:45 PM" under en-US. The date is
        /// dropped.
        /// </summary>
        public string Argument => TimeStamp.ToShortTimeString();
        public int Total { get; set; }
        public int Armed { get; set; }
        public int Disarmed { get; set; }
        public int Faults { get; set; }
    }
    public Settings.InputPointTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
