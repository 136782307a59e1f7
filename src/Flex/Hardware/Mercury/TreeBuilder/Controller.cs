/*
 * Builds the controller level of the hardware tree. A Controller is filled with child sequences
 * for doors, elevators, monitor point groups, time schedules, macros and subcontrollers.
 * SetFiltering then gives it the request's filter, flatten flag, query and filtering service. The
 * Items getter assembles the children again on every read. Each category except subcontrollers is
 * wrapped in a group node that gets its settings through SetFiltering(this) and is kept only if
 * that node passes Include(). Include decides whether the controller itself belongs in the result,
 * combining an access check, its own match and its children's matches.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class Controller : HardwareTreeCollection<HardwareTreeItem>
    {
        public Controller()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Controller";
        }

        /// <summary>
        /// The child sequences below are JsonIgnore, so they appear in serialized output only
        /// through the computed Items getter.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<BaseDoor> Doors { get; set; }

        [JsonIgnore]
        public IEnumerable<BaseElevator> Elevators { get; set; }

        [JsonIgnore]
        public IEnumerable<BaseSubController> SubControllers { get; set; }

        [JsonIgnore]
        public IEnumerable<HardwareTreeItem> TimeSchedules { get; set; }

        [JsonIgnore]
        public IEnumerable<MonitorPointGroup> MonitorPointGroups { get; set; }

        [JsonIgnore]
        public IEnumerable<HardwareTreeItem> Macros { get; set; }

        /// <summary>
        /// Items is rebuilt on every read, always in this order: doors, elevators, monitor point
        /// groups, time schedules, macros, subcontrollers. A null category adds nothing. Flatten is
        /// read here, so SetFiltering must already have run.
        /// </summary>
        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                List<HardwareTreeItem> data = new();

                if (Doors is not null)
                {
                    Doors doors = new() { DoorsCollection = Doors };
                    doors.SetFiltering(this);

                    if (doors.Include())
                    {
                        // In flatten mode the raw doors are added in place of the Doors group
                        // node. Otherwise the group node itself is added and holds them as its
                        // Items.
                        if (Flatten)
                        {
                            data.AddRange(Doors);
                        }
                        else
                        {
                            // A group node for a controller with zero doors reuses the
                            // controller's UniqueKey instead of keeping its own.
                            if (!Doors.Any())
                            {
                                doors.UniqueKey = UniqueKey;
                            }

                            data.Add(doors);
                        }
                    }
                }

                if (Elevators is not null)
                {
                    Elevators elevators = new() { ElevatorsCollection = Elevators };
                    elevators.SetFiltering(this);

                    if (elevators.Include())
                    {
                        if (Flatten)
                        {
                            data.AddRange(Elevators);
                        }
                        else
                        {
                            if (!Elevators.Any())
                            {
                                elevators.UniqueKey = UniqueKey;
                            }

                            data.Add(elevators);
                        }
                    }
                }

                if (MonitorPointGroups is not null)
                {
                    MonitorPointGroups mpgs = new() { Mpgs = MonitorPointGroups };
                    mpgs.SetFiltering(this);

                    if (mpgs.Include())
                    {
                        if (Flatten)
                        {
                            data.AddRange(MonitorPointGroups);
                        }
                        else
                        {
                            if (!MonitorPointGroups.Any())
                            {
                                mpgs.UniqueKey = UniqueKey;
                            }

                            data.Add(mpgs);
                        }
                    }
                }

                if (TimeSchedules is not null)
                {
                    TimeSchedules timeSchedules = new();
                    timeSchedules.Items = TimeSchedules;
                    timeSchedules.SetFiltering(this);

                    if (timeSchedules.Include())
                    {
                        if (Flatten)
                        {
                            data.AddRange(TimeSchedules);
                        }
                        else
                        {
                            if (!TimeSchedules.Any())
                            {
                                timeSchedules.UniqueKey = UniqueKey;
                            }

                            data.Add(timeSchedules);
                        }
                    }
                }

                // Unlike the categories above, macros are looked at only when at least one exists,
                // so a controller without macros gets no Macros group node.
                if (Macros is not null && Macros.Any())
                {
                    Macros macros = new() { Items = Macros };
                    macros.SetFiltering(this);

                    if (macros.Include())
                    {
                        if (Flatten)
                        {
                            data.AddRange(Macros);
                        }
                        else
                        {
                            if (!Macros.Any())
                            {
                                macros.UniqueKey = UniqueKey;
                            }

                            data.Add(macros);
                        }
                    }
                }

                // Subcontrollers are added directly, with no group node and no Include check,
                // whether or not Flatten is set.
                if (SubControllers is not null && SubControllers.Any())
                {
                    data.AddRange(SubControllers);
                }

                return data;
            }

            // Assigned values are discarded, because Items is always computed from the child
            // sequences.
            set
            {
            }
        }

        /// <summary>
        /// Stores the request settings for Items and Include to read. Only the monitor point groups
        /// are passed to the base overload here. The group nodes built in Items take their settings
        /// from this controller instead.
        /// </summary>
        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            base.SetFiltering(MonitorPointGroups);
        }

        public override bool Include(IEnumerable<string> filter)
        {
            // Filtering is used here without a null check, so SetFiltering must have set it before
            // Include is called.
            FilteringOptions options = Filtering.RetrieveOptions();

            // When the operator option is on, or tenants are both enabled and filtered, the
            // controller must appear by UniqueKey in Filtering.AllowedItems(). If it does not, it
            // is excluded before any text match is tried.
            if (options.Operator || (options.TenantsEnabled && options.TenantsFiltering))
            {
                if (Filtering.AllowedItems().All(p => p.UniqueKey != UniqueKey))
                {
                    return false;
                }
            }

            bool item = base.Include(filter);

            // True when any child in any category matches; a null category counts as no match.
            // Within a category, Any stops at the first match, and the || chain stops at the first
            // category that matches.
            bool childItems =
                Doors is not null && Doors.Any(p => p.Include(filter)) ||
                Elevators is not null && Elevators.Any(p => p.Include(filter)) ||
                MonitorPointGroups is not null && MonitorPointGroups.Any(p => p.Include(filter)) ||
                TimeSchedules is not null && TimeSchedules.Any(p => p.Include(filter)) ||
                Macros is not null && Macros.Any(p => p.Include(filter)) ||
                SubControllers is not null && SubControllers.Any(p => p.Include(filter));

            // Example: the controller's own text does not match (item false) but one door does
            // (childItems true). In nested mode the method returns true; with Flatten it returns
            // false. So in flat output a controller is kept only on its own match.
            if (!item && childItems && Flatten)
            {
                return false;
            }

            return item || childItems;
        }
    }
}
