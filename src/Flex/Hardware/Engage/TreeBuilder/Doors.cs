/*
 * Groups a set of door nodes under one tree node, which Controller uses for unlinked and Wifi
 * doors and which Gateway extends. Its items are the whole door set when the group passes Include,
 * and an empty sequence otherwise. SetFiltering stores the settings and forwards them to any
 * member that is itself a collection.
 */
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Flex.Hardware.Engage.TreeBuilder
{
    public class Doors : HardwareTreeCollection<HardwareTreeItem>
    {
        public Doors()
        {
            this.Description = "Doors";
            this.SourceSystem = Globals.SourceSystem;
            this.HardwareType = "Doors";
        }

        [JsonIgnore]
        public IEnumerable<Door> DoorsCollection { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // The group is tested as a whole; on failure it shows no doors at all rather than
                // a subset.
                if (this.Include())
                {
                    return this.DoorsCollection;
                }

                return Enumerable.Empty<HardwareTreeItem>();
            }
            set
            {
            }
        }

        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, Flex.Hardware.Services.Abstractions.IFiltering filtering)
        {
            this.Filter = filter;
            this.Flatten = flatten;
            this.Query = query;
            this.Filtering = filtering;

            if (this.DoorsCollection != null)
            {
                foreach (HardwareTreeCollection<HardwareTreeItem> door in this.DoorsCollection.OfType<HardwareTreeCollection<HardwareTreeItem>>())
                {
                    door.SetFiltering(filter, flatten, query, filtering);
                }
            }
        }
    }
}
