/*
 * Dashboard widget holding audit records and their settings. GetHash joins each record's hash, in
 * order, into one string.
 */
using Flex.Client.DataObjects.AuditHistory;
using Flex.Client.DataObjects.Dashboard.Settings;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class AuditEvent : IDashboardWidget

{
    public string Name { get; set; }

    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // A null Datasets throws here; an empty one gives an empty string.
        foreach (var data in Datasets)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();
    }
    public Settings.AuditEvent Settings { get; set; }
    public IEnumerable<Audit> Datasets { get; set; }

}
