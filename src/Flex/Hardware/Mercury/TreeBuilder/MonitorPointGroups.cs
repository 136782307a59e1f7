/*
 * Group node that holds a controller's monitor point groups and passes the request settings on to
 * each one.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class MonitorPointGroups : HardwareTreeCollection<HardwareTreeItem>
    {
        public MonitorPointGroups()
        {
            Description = "MPGs";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "MonitorPointGroups";
        }

        [JsonIgnore]
        public IEnumerable<MonitorPointGroup> Mpgs { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // When this group node passes Include(), it shows the groups themselves. When it
                // fails, the groups are skipped and their doors, outputs and inputs are listed
                // directly, merged in group order.
                return Include() ? Mpgs : Mpgs.SelectMany(p => p.Items);
            }

            set
            {

            }
        }

        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            if (Mpgs is null)
            {
                return;
            }

            foreach (MonitorPointGroup item in Mpgs)
            {
                item.SetFiltering(filter, flatten, query, filtering);
            }
        }
    }
}
