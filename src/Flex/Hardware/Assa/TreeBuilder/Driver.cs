/*
 * Root node of the ASSA branch, grouping the router nodes and passing filter settings down to
 * them.
 */
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Assa.TreeBuilder;

using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Flex.Hardware.Services.Abstractions;

public class Driver : HardwareTreeCollection<HardwareTreeItem>
{
    public Driver()
    {
        Description = "Assa Door Service Routers";
        SourceSystem = Globals.SourceSystem;
        HardwareType = "Driver";
    }

    [JsonIgnore]
    public IEnumerable<Controller> Controllers { get; set; } = null!;

    public override IEnumerable<HardwareTreeItem> Items
    {
        // When the driver itself is left out, its routers' children are returned directly,
        // skipping the router level.
        get => Include() ? Controllers : Controllers.SelectMany(p => p.Items);
        set { }
    }

    public override void SetFiltering(
        HashSet<string>? filter
        , bool flatten
        , IQueryCollection? query
        , IFiltering? filtering)
    {
        Filter = filter;
        Flatten = flatten;
        Query = query;
        Filtering = filtering;
        // Controllers may still be unset; the driver's own settings are stored first so they hold
        // either way.
        if (Controllers == null)
            return;
        foreach (var child in Controllers)
            child.SetFiltering(filter, flatten, query, filtering);
    }

    public override bool Include(IEnumerable<string>? filter)
    {
        var self = base.Include(filter);
        var child = Controllers != null
                    && Controllers.Any(p => p.Include(filter));
        // Kept when it matches itself or when any router is kept; unlike Controller, Flatten never
        // drops it.
        return self | child;
    }
}
