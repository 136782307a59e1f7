/*
 * Supplies the Isonas door nodes for the hardware tree. BuildTreeAsync first turns the request
 * query into a filter. Only when the license allows Isonas doors does it read the controllers,
 * keep the enabled ones on sites the operator may read, narrow them with FilterDoorsAsync, and
 * shape the result with BuildTree. Without that license, BuildTree receives an empty door list.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Isonas.TreeBuilder;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using ISession = Gurock.SmartInspect.ISession;
using Door = Flex.Hardware.Isonas.TreeBuilder.Door;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Flex.Hardware.Isonas.Services;

public partial class TreeBuilderService : ITreeBuilderService
{
    private readonly ISession _logger;
    /// <summary>
    /// One injected context, used directly by every call on this instance, unlike the per-call
    /// contexts in the handler.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IFiltering _filtering;
    private readonly Flex.Common.Services.Abstractions.ILicenseService _licenseService;
    private readonly Authorization.IOperatorRightsStore _operatorRights;

    public TreeBuilderService(
        ISession<TreeBuilderService> logger,
        DraravanFusionModel context,
        IMapper mapper,
        IFiltering filtering,
        Common.Services.Abstractions.ILicenseService licenseService,
        Authorization.IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _filtering = filtering;
        _licenseService = licenseService;
        _operatorRights = operatorRights;
    }


    /// <summary>
    /// Returns true only when the DRARAVANFusion license exists and its "DoorsIsonas" feature is present
    /// with a positive count; a missing license or feature, or a count of zero, means no doors.
    /// </summary>
    private bool IsLicensed()
    {
        var license = _licenseService.GetLicense<Common.License.DRARAVANFusion>();
        var feature = license?["DoorsIsonas"];
        return feature != null && feature.AsInt32 > 0;
    }

    public int Order => 5;

    public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, bool flatten, string hardwareType, Guid uniqueKey, IQueryCollection query)
    {
        var filtering = await _filtering.BuildFilter(query);

        // AsEnumerable moves the rights and Enabled checks into memory: every controller row is
        // read from the database, and then AllowRead is called for each row in C#.
        var doorTask = IsLicensed() == false ? Task.FromResult(new List<Door>()) :
            FilterDoorsAsync(_context.IsonasControllers.AsNoTracking().AsEnumerable()
                .Where(p => _operatorRights.AllowRead(p.Site, Globals.DoorType))
                .Where(p => p.Enabled),
            filtering, uniqueKey, query);

        // Awaiting the task here means doorTask.Result on the next line reads a finished task and
        // does not block.
        _ = await doorTask;

        return BuildTree(doorTask.Result, filter, hardwareType, flatten);
    }

}
