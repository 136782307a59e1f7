/*
 * Defines elevator nodes and the Elevators group node placed under a controller. BaseElevator is
 * the controller-level node, and Elevator is the BaseIo-derived variant. The group holds
 * BaseElevator items, passes the request settings down to each one, and shows them only while its
 * own Include() passes.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class BaseElevator : HardwareTreeCollection<HardwareTreeItem>
    {
        public BaseElevator()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Elevator";
            // Items starts as an empty array rather than null, so a new elevator has no children.
            Items = new HardwareTreeItem[] { };
        }
    }

    public class Elevator : BaseIo
    {
        public Elevator()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Elevator";
        }
    }

    public class Elevators : HardwareTreeCollection<HardwareTreeItem>
    {
        public Elevators()
        {
            Description = "Elevators";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Elevators";
        }

        [JsonIgnore]
        public IEnumerable<BaseElevator> ElevatorsCollection { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // When Include() fails, the group returns an empty array instead of its elevators.
                return Include() ? ElevatorsCollection : Array.Empty<HardwareTreeItem>();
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

            if (ElevatorsCollection is null)
            {
                return;
            }

            // OfType skips null entries. Each BaseElevator qualifies, since it is a
            // HardwareTreeCollection.
            foreach (HardwareTreeCollection<HardwareTreeItem> item in ElevatorsCollection.OfType<HardwareTreeCollection<HardwareTreeItem>>())
            {
                item.SetFiltering(filter, flatten, query, filtering);
            }
        }
    }
}
