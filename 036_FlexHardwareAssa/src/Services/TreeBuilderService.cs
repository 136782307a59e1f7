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
}
