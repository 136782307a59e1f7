/*
 * Holds a list of direct commands for a dashboard widget. GetHash joins each command's
 * GenerateHash string, in order, into one value.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Flex.Client.Workers.DataObjects.Hardware;
    using System.Collections.Generic;
    using System.Text;

    internal class DirectCommands : IDashboardWidget
    {
        public string Name { get; set; }

        public string GetHash()
        {
            StringBuilder sb = new StringBuilder();
            // Throws if Commands is still null, since it has no default. An empty list yields "".
            foreach (var item in this.Commands)
                sb.Append(item.GenerateHash());
            return sb.ToString();
        }

        public IEnumerable<DirectCommand> Commands { get; set; }

        /// <summary>
        /// Declared without an access modifier, so it is private and invisible to callers.
        /// </summary>
        Settings.DirectCommands Settings { get; set; } = new();
    }
}
