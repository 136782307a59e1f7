using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.TreeBuilder;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using ISession = Gurock.SmartInspect.ISession;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Services;

/// <summary>
/// Supplies the Mercury part of the hardware tree: drivers (sites) holding their channels, controllers
/// and the controllers' doors, elevators, monitor point groups, time schedules and sub-controllers,
/// bounded by the hardware that the operator or tenant may see.
/// </summary>
public class TreeBuilderService : ITreeBuilderService
{
    private readonly ISession _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IFiltering _filtering;
    private readonly ITreeBuilderFilteredService _filteredService;

    public TreeBuilderService(ISession<TreeBuilderService> logger, DraravanFusionModel context, IMapper mapper,
        IFiltering filtering, ITreeBuilderFilteredService filteredService)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _filtering = filtering;
        _filteredService = filteredService;
    }

    public int Order => Globals.SourceSystem;

    /// <summary>
    /// With a unique key the children of that node (of the given type) are returned, else the drivers
    /// that the text filter includes.
    /// </summary>
    public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, bool flatten, string hardwareType, Guid uniqueKey, IQueryCollection query)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(BuildTreeAsync));

        // The maps bound every child list by these keys (their parameter treeBuilderFilteredLists).
        await _filteredService.Initialize();

        var drivers = await _context.SiteDrivers.AsNoTracking()
            .OrderBy(p => p.Site)
            .ProjectTo<DriverSmall>(_mapper.ConfigurationProvider, new { treeBuilderFilteredLists = _filteredService })
            .ToListAsync();

        foreach (var driver in drivers)
            driver.SetFiltering(filter, flatten, query, _filtering);

        if (uniqueKey == Guid.Empty)
            return drivers.Where(p => p.Include()).ToArray();

        var found = Find(drivers, hardwareType, uniqueKey);
        // The tree's sub-controllers and doors come without children: expanded, they give their inputs,
        // outputs and readers (the maps of SubController and Door).
        HardwareTreeCollection<HardwareTreeItem> io = found switch
        {
            BaseSubController => await _context.Subcontrollers.AsNoTracking().Where(p => p.UniqueKey == uniqueKey)
                .ProjectTo<SubController>(_mapper.ConfigurationProvider).SingleOrDefaultAsync(),
            BaseDoor => await _context.Doors.AsNoTracking().Where(p => p.UniqueKey == uniqueKey)
                .ProjectTo<TreeBuilder.Door>(_mapper.ConfigurationProvider).SingleOrDefaultAsync(),
            _ => null,
        };
        io?.SetFiltering(filter, flatten, query, _filtering);

        return (io ?? found) is HardwareTreeCollection<HardwareTreeItem> node
            ? node.Items.ToArray()
            : Array.Empty<HardwareTreeItem>();
    }

    private static HardwareTreeItem Find(IEnumerable<HardwareTreeItem> items, string hardwareType, Guid uniqueKey)
    {
        foreach (var item in items)
        {
            if (item.UniqueKey == uniqueKey && string.Equals(item.Type, hardwareType, StringComparison.OrdinalIgnoreCase))
                return item;

            if (item is HardwareTreeCollection<HardwareTreeItem> { Items: { } children } && Find(children, hardwareType, uniqueKey) is { } found)
                return found;
        }

        return null;
    }
}
