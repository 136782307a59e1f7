using AutoMapper;
using Flex.Common.License;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Abstractions.TreeBuilder;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Engage.TreeBuilder;
using Flex.Hardware.Messages;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Collections.Immutable;
using System.Linq;

namespace Flex.Hardware.Engage.Services;

/// <summary>
/// Supplies the Engage part of the hardware tree: drivers holding controllers, then readers and
/// doors, then a door's inputs, outputs and enclaves.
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
    /// With a valid uniqueKey the tree is cut down to the one item of hardwareType; otherwise the
    /// text filter applies. Sorting happens in both cases.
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

        // The "engage" application row is assumed to exist; if it is missing, application is null
        // and the query below throws when it runs.
        Control.Application? application = await _context.Applications
                                                         .AsNoTracking()
                                                         .FirstOrDefaultAsync(p => p.Name == "engage");
        // ToList runs the query here, so all controllers are loaded and mapped before the builder
        // sees them.
        List<Controller> controllers = (from c in _context.EngageControllers
                                         where c.ApplicationId == application!.ApplicationId
                                         select _mapper.Map<Controller>(c))
                                        .ToList();

        var builder = new RecommendedDriverTreeBuilder(_mapper, _context, _filtering);
        
        // Only Driver nodes are kept; other node types the builder returns are dropped.
        IEnumerable<Driver>? drivers = (await builder.BuildRecommendedDriversAsync(controllers, flatten))
                                       .OfType<Driver>()
                                       .ToList();

        // First pass keeps only drivers that hold the item anywhere under them. Controller, reader
        // and door types match without regard to case, while input, output and enclave types must
        // match case exactly.
        if (UniqueKey.IsValid(uniqueKey))
        {
            // An unknown hardwareType throws here once the sequence is enumerated, not when Where
            // is called.
            drivers = drivers.Where(p => hardwareType switch
            {
                _ when string.Compare(Globals.EngageControllerType, hardwareType, true) == 0
                    => p.Items.OfType<Controller>().Any(p => p.UniqueKey == uniqueKey),
                _ when string.Compare(Globals.EngageReaderType, hardwareType, true) == 0
                    => p.Items.OfType<Controller>().SelectMany(p => p.Items)
                                                     .OfType<Reader>()
                                                     .Any(p => p.UniqueKey == uniqueKey),
                _ when string.Compare(Globals.DoorType, hardwareType, true) == 0
                    => p.Items.OfType<Controller>().SelectMany(p => p.Items)
                                                     .OfType<Door>()
                                                     .Any(p => p.UniqueKey == uniqueKey),
                _ when string.CompareOrdinal(Globals.InputType, hardwareType) == 0
                    => p.Items.OfType<Controller>().SelectMany(p => p.Items)
                                                     .OfType<Door>()
                                                     .SelectMany(p => p.Items)
                                                     .OfType<Input>()
                                                     .Any(p => p.UniqueKey == uniqueKey),
                _ when string.CompareOrdinal(Globals.OutputType, hardwareType) == 0
                    => p.Items.OfType<Controller>().SelectMany(p => p.Items)
                                                     .OfType<Door>()
                                                     .SelectMany(p => p.Items)
                                                     .OfType<Output>()
                                                     .Any(p => p.UniqueKey == uniqueKey),
                _ when string.CompareOrdinal(Globals.EnclaveType, hardwareType) == 0
                    => p.Items.OfType<Controller>().SelectMany(p => p.Items)
                                                     .OfType<Door>()
                                                     .SelectMany(p => p.Items)
                                                     .OfType<Enclave>()
                                                     .Any(p => p.UniqueKey == uniqueKey),
                _ => throw new InvalidOperationException("Invalid Hardware Type, unable to continue successfully")
            });

            // Second pass rebuilds each kept driver so that only the branch leading to the item
            // survives. Parent nodes are new copies, so the cached tree is left unchanged. The
            // input, output and enclave copies of a controller do not copy IsActive, so it keeps
            // its default there.
            drivers = hardwareType switch
            {
                _ when string.Compare(Globals.EngageControllerType, hardwareType, true) == 0 
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Where(p => p.UniqueKey == uniqueKey)
                    }),
                _ when string.Compare(Globals.EngageReaderType, hardwareType, true) == 0
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Select(p => new Controller
                        {
                            Name = p.Name,
                            Number = p.Number,
                            Key = p.Key,
                            IsFileTransferActive = p.IsFileTransferActive,
                            ControllerType = p.ControllerType,
                            PanelMode = p.PanelMode,
                            FirmwareVersion = p.FirmwareVersion,
                            Status = p.Status,
                            LastStatus = p.LastStatus,
                            IsActive = p.IsActive,
                            Items = p.Items.OfType<Reader>().Where(p => p.UniqueKey == uniqueKey)
                        })
                    }),
                _ when string.Compare(Globals.DoorType, hardwareType, true) == 0
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Select(p => new Controller
                        {
                            Name = p.Name,
                            Number = p.Number,
                            Key = p.Key,
                            IsFileTransferActive = p.IsFileTransferActive,
                            ControllerType = p.ControllerType,
                            PanelMode = p.PanelMode,
                            FirmwareVersion = p.FirmwareVersion,
                            Status = p.Status,
                            LastStatus = p.LastStatus,
                            IsActive = p.IsActive,
                            Items = p.Items.OfType<Door>().Where(p => p.UniqueKey == uniqueKey)
                        })
                    }),
                _ when string.CompareOrdinal(Globals.InputType, hardwareType) == 0
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Select(p => new Controller
                        {
                            Name = p.Name,
                            Number = p.Number,
                            Key = p.Key,
                            IsFileTransferActive = p.IsFileTransferActive,
                            ControllerType = p.ControllerType,
                            PanelMode = p.PanelMode,
                            FirmwareVersion = p.FirmwareVersion,
                            Status = p.Status,
                            LastStatus = p.LastStatus,
                            Items = p.Items.OfType<Door>().Select(p => new Door
                            { 
                                Name = p.Name,
                                Key = p.Key,
                                Address = p.Address,
                                DeviceType = p.DeviceType,
                                FirmwareVersion = p.FirmwareVersion,
                                Status = p.Status,
                                ReaderDevice1 = p.ReaderDevice1,
                                ReaderDevice2 = p.ReaderDevice2,
                                Items = p.Items.OfType<Input>().Where(p => p.UniqueKey == uniqueKey)
                            })
                        })
                    }),
                _ when string.CompareOrdinal(Globals.OutputType, hardwareType) == 0
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Select(p => new Controller
                        {
                            Name = p.Name,
                            Number = p.Number,
                            Key = p.Key,
                            IsFileTransferActive = p.IsFileTransferActive,
                            ControllerType = p.ControllerType,
                            PanelMode = p.PanelMode,
                            FirmwareVersion = p.FirmwareVersion,
                            Status = p.Status,
                            LastStatus = p.LastStatus,
                            Items = p.Items.OfType<Door>().Select(p => new Door
                            {
                                Name = p.Name,
                                Key = p.Key,
                                Address = p.Address,
                                DeviceType = p.DeviceType,
                                FirmwareVersion = p.FirmwareVersion,
                                Status = p.Status,
                                ReaderDevice1 = p.ReaderDevice1,
                                ReaderDevice2 = p.ReaderDevice2,
                                Items = p.Items.OfType<Output>().Where(p => p.UniqueKey == uniqueKey)
                            })
                        })
                    }),
                _ when string.CompareOrdinal(Globals.EnclaveType, hardwareType) == 0
                    => drivers.Select(p => new Driver
                    {
                        IsDisabled = p.IsDisabled,
                        IsPanelOnline = p.IsPanelOnline,
                        Key = p.Key,
                        Name = p.Name,
                        Items = p.Items.OfType<Controller>().Select(p => new Controller
                        {
                            Name = p.Name,
                            Number = p.Number,
                            Key = p.Key,
                            IsFileTransferActive = p.IsFileTransferActive,
                            ControllerType = p.ControllerType,
                            PanelMode = p.PanelMode,
                            FirmwareVersion = p.FirmwareVersion,
                            Status = p.Status,
                            LastStatus = p.LastStatus,
                            Items = p.Items.OfType<Door>().Select(p => new Door
                            {
                                Name = p.Name,
                                Key = p.Key,
                                Address = p.Address,
                                DeviceType = p.DeviceType,
                                FirmwareVersion = p.FirmwareVersion,
                                Status = p.Status,
                                ReaderDevice1 = p.ReaderDevice1,
                                ReaderDevice2 = p.ReaderDevice2,
                                Items = p.Items.OfType<Enclave>().Where(p => p.UniqueKey == uniqueKey)
                            })
                        })
                    }),
            _ => drivers
            };

        }
        else if (!(_filtering?.IsEmpty(filter) ?? true))
        {
            // Drivers with no match for the filter are dropped; the rest are pruned by the filter,
            // and anything that is not a Driver after pruning becomes null.
            drivers = drivers.Where(p => ((IHardwareTreeItem)p).Contains(filter, StringComparison.InvariantCultureIgnoreCase)).Select(p => _filtering.Filter(filter, p) as Driver);
        }

        // With no filtering service the drivers are returned in their current order, with no sort.
        var sortedDrivers = _filtering != null ? _filtering.Sort(drivers, sortOrder: query.ParseSort()) : drivers.ToArray();

        return sortedDrivers;
    }
}
