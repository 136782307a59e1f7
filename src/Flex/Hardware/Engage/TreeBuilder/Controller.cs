/*
 * Builds the child list of one controller node in the hardware tree from its gateways, its
 * unlinked doors and its Wifi doors. Each child group is given this controller's filter settings
 * through SetFiltering(this) before its Include is asked, so the settings stored by SetFiltering
 * must already be in place. In flatten mode the group nodes are dropped and their doors go
 * straight into the list. Include first applies an allowed-items check, then matches the
 * controller itself or its loose doors.
 */
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Flex.Hardware.Engage.TreeBuilder
{
    public class Controller : HardwareTreeCollection<HardwareTreeItem>
    {
        public Controller()
        {
            this.SourceSystem = Globals.SourceSystem;
            this.HardwareType = "Controller";
        }

        /// <summary>
        /// Shown under the "Devices (Unlinked)" group; like the other child sources it is left out
        /// of JSON and reaches output only through Items.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Door> UnlinkedDoors { get; set; }

        [JsonIgnore]
        public IEnumerable<Door> WifiDoors { get; set; }

        [JsonIgnore]
        public IEnumerable<Gateway> GateWays { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                List<HardwareTreeItem> values = new List<HardwareTreeItem>();

                // Each gateway takes this controller's filter settings before its own Include
                // check runs.
                foreach (Gateway gateway in this.GateWays)
                {
                    gateway.SetFiltering(this);

                    if (gateway.Include())
                    {
                        // When flattened, the gateway's doors replace the gateway node: a gateway
                        // with 3 doors adds 3 items instead of 1.
                        if (this.Flatten)
                        {
                            values.AddRange(gateway.DoorsCollection);
                        }
                        else
                        {
                            values.Add(gateway);
                        }
                    }
                }

                // A group is built only when there is at least one unlinked door, so an empty or
                // null source adds no node.
                if (this.UnlinkedDoors != null && this.UnlinkedDoors.Any())
                {
                    Doors doors = new Doors
                    {
                        DoorsCollection = this.UnlinkedDoors,
                        Description = "Devices (Unlinked)"
                    };

                    doors.SetFiltering(this);

                    if (doors.Include())
                    {
                        if (this.Flatten)
                        {
                            values.AddRange(this.UnlinkedDoors);
                        }
                        else
                        {
                            if (!this.UnlinkedDoors.Any())
                            {
                                doors.UniqueKey = this.UniqueKey;
                            }

                            values.Add(doors);
                        }
                    }
                }

                if (this.WifiDoors != null && this.WifiDoors.Any())
                {
                    Doors doors = new Doors
                    {
                        DoorsCollection = this.WifiDoors,
                        Description = "Devices (Wifi)"
                    };

                    doors.SetFiltering(this);

                    if (doors.Include())
                    {
                        if (this.Flatten)
                        {
                            values.AddRange(this.WifiDoors);
                        }
                        else
                        {
                            if (!this.WifiDoors.Any())
                            {
                                doors.UniqueKey = this.UniqueKey;
                            }

                            values.Add(doors);
                        }
                    }
                }

                return values;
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
        }

        public override bool Include(IEnumerable<string> filter)
        {
            FilteringOptions options = this.Filtering.RetrieveOptions();
            // When the options mark an operator, or tenants are both enabled and filtered, a
            // controller whose UniqueKey is not among AllowedItems is excluded before any filter
            // matching.
            if (options.Operator || (options.TenantsEnabled && options.TenantsFiltering))
            {
                if (this.Filtering.AllowedItems().All(p => p.UniqueKey != this.UniqueKey))
                {
                    return false;
                }
            }

            bool related = base.Include(filter);
            // Only unlinked and Wifi doors count here; doors held by gateways do not make the
            // controller match.
            bool children = ((this.UnlinkedDoors != null && this.UnlinkedDoors.Any(p => p.Include(filter))) || (this.WifiDoors != null && this.WifiDoors.Any(p => p.Include(filter))));

            // Worked case: the controller fails its own match but one door matches; with Flatten
            // true this returns false, and with Flatten false it returns true.
            if (!related && children)
            {
                if (this.Flatten)
                {
                    return false;
                }
            }

            return related || children;
        }
    }
}
