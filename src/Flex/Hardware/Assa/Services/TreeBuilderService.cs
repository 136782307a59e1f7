using Flex.Hardware.Messages;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using Flex.Hardware.Stores;
using AutoMapper;
using Flex.Authorization;
using Flex.Hardware.Assa.DataObjects.MapperProfiles;
using Flex.Hardware.Assa.TreeBuilder;
using Flex.Hardware.DataObjects;
using Flex.Common.Services.Abstractions;
using Flex.Common.License;

namespace Flex.Hardware.Assa.Services;

using System.Dynamic;
using Microsoft.AspNetCore.Http;
using ISession = Gurock.SmartInspect.ISession;
using Microsoft.EntityFrameworkCore;

public class TreeBuilderService(
    ISession<TreeBuilderService> logger
    , EntityFrameworkCore.DraravanFusionModel context
    , IMapper mapper
    , IFiltering filtering
    , IOperatorRightsStore operatorRights
    , ILicenseService licenseService)
    : ITreeBuilderService
{
    private readonly ISession _logger = logger;
    private readonly EntityFrameworkCore.DraravanFusionModel _context = context;
    private readonly IMapper _mapper = mapper;
    private readonly IOperatorRightsStore _operatorRights = operatorRights;
    private readonly IFiltering _filtering = filtering;
    private readonly ILicenseService _licenseService = licenseService;

    /// <summary>
    /// True only when the license exists and its "DoorsASSA" feature has a value above zero; a
    /// missing license or a missing feature counts as unlicensed.
    /// </summary>
    private bool IsLicensed()
    {
        var license = _licenseService.GetLicense<DRARAVANFusion>();
        var feature = license?["DoorsASSA"];
        return feature is {AsInt32: > 0};
    }
    
    public int Order => 2;

    /// <summary>
    /// The driver holding the door service routers and their doors; with a valid uniqueKey only
    /// the router that is, or holds, the item is kept, cut down to the door when it is one.
    /// </summary>
    public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, bool flatten, string hardwareType, Guid uniqueKey, IQueryCollection query)
    {
        // An unlicensed install gets no ASSA branch, and the rest of the tree still loads.
        if (!IsLicensed())
            return Array.Empty<HardwareTreeItem>();

        var controllers = (await _context.Set<EntityFrameworkCore.DSRDSR>()
                .AsNoTracking()
                .Include(p => p.DSRAccessPoints)
                .OrderBy(p => p.ID)
                .ToListAsync())
            .Select(p => _mapper.Map<Controller>(p))
            .ToList();

        if (uniqueKey != Guid.Empty)
        {
            controllers = controllers.Where(p => p.UniqueKey == uniqueKey || p.Doors!.Any(d => d.UniqueKey == uniqueKey)).ToList();
            foreach (var controller in controllers.Where(p => p.UniqueKey != uniqueKey))
                controller.Doors = controller.Doors!.Where(d => d.UniqueKey == uniqueKey).ToList();
        }

        var driver = new Driver { Controllers = controllers };
        driver.SetFiltering(filter, flatten, query, _filtering);

        // An excluded driver gives its routers' doors in its place, as its Items does.
        return driver.Include() ? new HardwareTreeItem[] { driver } : driver.Items.ToArray();
    }
}
