/*
 * Widget holding recent events and its settings. GetHash joins each event's hash, in enumeration
 * order, into one string.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using Flex.Client.DataObjects.Hardware;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class RecentAccess : IDashboardWidget

{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Events must be non-null; an empty list gives an empty hash.
        foreach (var data in Events)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();
    }
    public IEnumerable<Event> Events { get; set; }

    /// <summary>
    /// Settings starts as a new instance rather than null.
    /// </summary>
    public Settings.RecentAccess Settings { get; set; } = new Settings.RecentAccess();

}
