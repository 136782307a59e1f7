/*
 * Widget holding a list of direct commands and its settings. GetHash joins each command's hash, in
 * order, into a single string.
 */
using Flex.Client.DataObjects.Dashboard.Settings;
using Flex.Client.DataObjects.Hardware;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class DirectCommands : IDashboardWidget
{
    public string Name { get; set; }
    public string GetHash()
    {
        var hash = new System.Text.StringBuilder();
        // Iterates Commands, not a Datasets property; a null Commands throws.
        foreach (var data in Commands)
        {
            hash.Append(data.GenerateHash());
        }
        return hash.ToString();

    }
    public Settings.DirectCommands Settings { get; set; }
    public IEnumerable<DirectCommand> Commands { get; set; }

}
