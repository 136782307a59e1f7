/*
 * Tree node for one door service router, holding its doors and deciding whether it appears.
 */
using System.Collections;
using Flex.Hardware.DataObjects;
using Newtonsoft.Json;

namespace Flex.Hardware.Assa.TreeBuilder;

public class Controller : HardwareTreeCollection<HardwareTreeItem>
{
    public Controller()
    {
        SourceSystem = Globals.SourceSystem;
        HardwareType = "Controller";
    }

    [JsonIgnore]
    public IEnumerable<Door>? Doors { get; set; } = null!;

    public override IEnumerable<HardwareTreeItem> Items
    {
        // Shows all doors, not just the matching ones, once any door passes the filter; otherwise
        // it has no children.
        get => Doors != null && Doors.Any() && Doors.Any(p =>
                p.Include(Filter))
            ? Doors
            : Array.Empty<HardwareTreeItem>();
        set { }
    }
    
    public override bool Include(IEnumerable<string>? filter)
    {
        var self = base.Include(filter);
        var child = Doors != null && Doors.Any(p => p.Include(filter));
        // With Flatten on, a router kept only for its doors is dropped so that its doors can stand
        // in its place.
        if (!self & child && Flatten)
            return false;
        return self | child;
    }
    
}
