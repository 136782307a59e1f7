/*
 * Groups doors under a driver node, listing them as children only when at least one door passes
 * the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flex.Hardware.DataObjects;
using Newtonsoft.Json;

namespace Flex.Hardware.Isonas.TreeBuilder
{
    public class Driver : HardwareTreeCollection<HardwareTreeItem>
    {
        public Driver() : base()
        {
            Description = "Isonas Doors";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Driver";   
        }

        [JsonIgnore]
        public IEnumerable<Door> Doors { get; set; }

        public override IEnumerable<HardwareTreeItem> Items 
        {
            get 
            {
                // Once any door passes Filter, the whole door list is returned, including doors
                // that do not match; otherwise there are no children.
                if (Doors != null && Doors.Any() && Doors.Any(p => p.Include(Filter)))
                {
                    return Doors;                    
                }
                return Array.Empty<HardwareTreeItem>();
            }
            // Assignments are ignored, so children always come from Doors.
            set { }
        }

        public override bool Include(IEnumerable<string> filter)
        {
            var included = base.Include(filter);
            var childIncluded = Doors != null && Doors.Any(p => p.Include(filter));
            // With Flatten set, a driver that does not match itself is excluded even when one of
            // its doors matches.
            if (!included && childIncluded && Flatten) { return false; }
            return included || childIncluded;
        }
    }
}
