/*
 * Represents a controller node in the hardware tree whose children are its doors. Items exposes
 * the doors only when at least one passes the stored Filter. Include combines the controller's own
 * match with its doors' matches, and Flatten hides a controller that matches only through its
 * doors.
 */
using System.Collections.Generic;
using Flex.Hardware.DataObjects;
using Newtonsoft.Json;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Axis.TreeBuilder
{
    public class Controller : HardwareTreeCollection<HardwareTreeItem>
    {
        public Controller()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Controller";
        }
        [JsonIgnore]
        public IEnumerable<Door> Doors { get; set; }
        public override IEnumerable<HardwareTreeItem> Items
        {
            get =>
                Doors is not null && Doors.Any() && Doors.Any(p => p.Include(Filter))? Doors :
                System.Array.Empty<HardwareTreeItem>();
            set{ }
        }
        public override bool Include(IEnumerable<string> filter)
        {
            var includeSelf = base.Include(filter);
            var includeItem = Doors is not null && Doors.Any(p => p.Include(filter));
            // Example: the controller fails, one door matches, and Flatten is true, so this
            // returns false; with Flatten false it returns true.
            return (!includeSelf && includeItem && Flatten) ? false : includeSelf || includeItem;
        }
    }
}
