using AutoMapper;
using Flex.Common.License;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Engage.TreeBuilder;
using Controller = Flex.Hardware.Engage.TreeBuilder.Controller;
using Door = Flex.Hardware.Engage.TreeBuilder.Door;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using ISession = Gurock.SmartInspect.ISession;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Collections.Immutable;

namespace Flex.Hardware.Engage.Services;

/// <summary>
/// Supplies the Engage part of the hardware tree: the driver holding the sites as controllers,
/// then their gateways and doors.
/// </summary>
public class TreeBuilderService : Flex.Hardware.Services.Abstractions.ITreeBuilderService
{
    private readonly ISession _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IFiltering _filtering;
    private readonly ILicenseService _licenseService;

    public TreeBuilderService(ISession<TreeBuilderService> logger, 
                              DraravanFusionModel context, 
                              IMapper mapper, 
                              IFiltering filtering,
                              ILicenseService licenseService)
    {
        _logger          = logger;
        _context         = context;
        _mapper          = mapper;
        _filtering       = filtering;
        _licenseService  = licenseService;
    }

    /// <summary>
    /// True only when the license exists and its "DoorsEngageIP" feature has a value above zero; a
    /// missing license or feature counts as unlicensed.
    /// </summary>
    private bool IsLicensed()
    {
        DRARAVANFusion license = this._licenseService.GetLicense<DRARAVANFusion>();
        Feature feature = license?["DoorsEngageIP"];

        return feature is not null && feature.AsInt32 > 0;
    }

    /// <summary>
    /// Position of this builder among the other tree builders that implement the same interface.
    /// </summary>
    public int Order => 5;

    /// <summary>
    /// With a valid uniqueKey the tree is cut down to the branch that leads to the one item of
    /// hardwareType; otherwise the text filter of the tree's own nodes applies.
    /// </summary>
    public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, 
                                                                    bool flatten,
                                                                    string hardwareType,
                                                                    Guid uniqueKey,
                                                                    IQueryCollection query)
    {
        // An unlicensed site gets an empty list, not an error, so the rest of the tree still
        // loads.
        if (!this.IsLicensed())
        {
            return ImmutableList<HardwareTreeItem>.Empty;
        }

        // ToList runs the query here, so all sites are loaded and mapped before the tree is built.
        List<Controller> controllers = (await _context.Set<EngageSite>()
                                                      .AsNoTracking()
                                                      .Include(p => p.EngageDoors)
                                                      .Include(p => p.EngageGateways).ThenInclude(p => p.EngageDoors)
                                                      .ToListAsync())
                                       .Select(p => _mapper.Map<Controller>(p))
                                       .ToList();

        // Only the sites that hold the item anywhere under them are kept, each cut down to the
        // branch leading to the item. Types match without regard to case.
        if (uniqueKey != Guid.Empty)
        {
            // An unknown hardwareType throws here.
            controllers = hardwareType switch
            {
                _ when string.Compare(Globals.EngageControllerType, hardwareType, true) == 0
                    => controllers.Where(p => p.UniqueKey == uniqueKey).ToList(),
                _ when string.Compare(Globals.GatewayType, hardwareType, true) == 0
                    => controllers.Where(p => p.GateWays.Any(g => g.UniqueKey == uniqueKey))
                                  .Select(p => new Controller
                                  {
                                      Address = p.Address,
                                      Description = p.Description,
                                      UniqueKey = p.UniqueKey,
                                      GateWays = p.GateWays.Where(g => g.UniqueKey == uniqueKey).ToList()
                                  }).ToList(),
                _ when string.Compare(Globals.DoorType, hardwareType, true) == 0
                    => controllers.Where(p => p.GateWays.SelectMany(g => g.DoorsCollection).Concat(p.UnlinkedDoors).Concat(p.WifiDoors).Any(d => d.UniqueKey == uniqueKey))
                                  .Select(p => new Controller
                                  {
                                      Address = p.Address,
                                      Description = p.Description,
                                      UniqueKey = p.UniqueKey,
                                      GateWays = p.GateWays.Where(g => g.DoorsCollection.Any(d => d.UniqueKey == uniqueKey))
                                                           .Select(g => new Gateway
                                                           {
                                                               Description = g.Description,
                                                               UniqueKey = g.UniqueKey,
                                                               DoorsCollection = g.DoorsCollection.Where(d => d.UniqueKey == uniqueKey).ToList()
                                                           }).ToList(),
                                      UnlinkedDoors = p.UnlinkedDoors.Where(d => d.UniqueKey == uniqueKey).ToList(),
                                      WifiDoors = p.WifiDoors.Where(d => d.UniqueKey == uniqueKey).ToList()
                                  }).ToList(),
                _ => throw new InvalidOperationException("Invalid Hardware Type, unable to continue successfully")
            };
        }

        var driver = new Driver { Controllers = controllers };
        driver.SetFiltering(filter, flatten, query, _filtering);

        // An excluded driver gives its controllers' items in its place, as its Items does.
        return driver.Include() ? new HardwareTreeItem[] { driver } : driver.Items.ToArray();
    }
}
