/*
 * Carries a widget's settings and a time series of door counts: total, forced, held, closed,
 * granted and denied. GetHash concatenates each dataset's hash, in enumeration order, into one
 * string that changes when any point does.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class DoorTimeframe : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Datasets must be set; an empty sequence yields an empty string.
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
        /// Culture-formatted short time of the offset's local clock, e.g. 09:30 -05:00 gives
        /// "09:30" under HH:mm, with no date.
        /// </summary>
        public string Argument => TimeStamp.DateTime.ToShortTimeString();
        public int Total { get; set; }
        public int Forced { get; set; }
        public int Held { get; set; }
        public int Closed { get; set; }
        public int Granted { get; set; }
        public int Denied { get; set; }

    }
    public Settings.DoorTimeframe Settings { get; set; }
    public IEnumerable<Dataset> Datasets { get; set; }

}
