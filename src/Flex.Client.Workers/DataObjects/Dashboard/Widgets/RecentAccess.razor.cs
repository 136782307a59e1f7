/*
 * Holds an internal widget's list of hardware Events and its Settings. GetHash joins each event's
 * GenerateHash string in order into a single value.
 */
namespace Flex.Client.Workers.DataObjects.Dashboard.Widgets
{
    using Flex.Client.Workers.DataObjects.Hardware;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Text;



    internal class RecentAccess : IDashboardWidget
    {
        public string Name { get; set; }

        public string GetHash()
        {
            StringBuilder sb = new StringBuilder();
            foreach(var item in this.Events)
                sb.Append(item.GenerateHash());
            return sb.ToString();
        }

        public Settings.RecentAccess Settings { get; set; } = new();

        public IEnumerable<Event> Events { get; set; } = Array.Empty<Event>();
    }
}
