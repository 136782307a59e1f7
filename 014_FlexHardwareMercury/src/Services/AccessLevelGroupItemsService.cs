using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.License;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Events.Events;
using Flex.Events.Events.HardwareConfig.AccessLevelGroup;
using Flex.Events.Events.Phase;
using Flex.FluentValidationExtensions;
using Flex.Hardware.Mercury.Extensions;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges.Enumerators;
using Flex.Hardware.DataObjects;
using Humanizer;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFiltering _filtering;
    private readonly ISession _logger;
    private readonly Audit.IFlexAudit _audit;

    public AccessLevelGroupItemsService(
        ISession<AccessLevelGroupItemsService> logger, 
        DraravanFusionModel context, 
        IOperatorRightsStore operatorRights,
        IFiltering filtering,
        Audit.IFlexAudit audit
    )
    {
        _logger = logger;
        _context = context;
        _operatorRights = operatorRights;
        _filtering = filtering;
        _audit = audit;
    }

    public int Order => Globals.SourceSystem;
    
    /// <summary>
    /// Support for sub controllers is a license option. When that option is missing, the service is
    /// treated as unlicensed.
    /// </summary>
    public bool LicenseCheck(DRARAVANFusion license)
    {
        if (license is null)
            throw new ArgumentNullException(nameof(license));

        var controllerSupport = license["SubControllers"];
        return controllerSupport is not null && controllerSupport.AsBool;
    }

    /// <summary>
    /// With an empty item list, every secured door and elevator is returned. Each door appears
    /// twice, once under its output guid and once under its input guid.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        var predicate = PredicateBuilder.New<Door>(x => true);

        if (items.Any())
        {
            var inner = PredicateBuilder.New<Door>(false);
            foreach (var item in items) inner = inner.Or(x => x.DoorGuid == item);
            predicate = predicate.And(inner);
        }

        var doors = await _operatorRights
            .SecureFor(_context.Doors)
            .Include(x => x.DRARAVANIoOutput)
            .Include(x => x.DRARAVANIoInput)
            .Where(predicate)
            .ToArrayAsync();

        var output = doors.Select(x => new AccessLevelGroupItem
        {
            Site = x.DRARAVANSite,
            Controller = x.DNASSP,
            Door = x.DRARAVANIoPair,
            IsElevator = false,
            UniqueKey = x.DoorGuid,
            ParentKey = x.OutputGuid,
            ControllerDescription = x.DRARAVANIoOutput.Description,
            ModuleDescription = string.Format(
                "Address {0}.{1}.{2}",
                x.DRARAVANSite, x.DNASSP,
                x.DRARAVANIoPair >> 16 == 1 ? x.DRARAVANIoPair & 0xffff : x.DRARAVANIoPair >> 16
            )
        }).ToList();

        output.AddRange(doors.Select(x => new AccessLevelGroupItem
        {
            Site = x.DRARAVANSite,
            Controller = x.DNASSP,
            Door = x.DRARAVANIoPair,
            IsElevator = false,
            UniqueKey = x.DoorGuid,
            ParentKey = x.InputGuid,
            ControllerDescription = x.DRARAVANIoInput.Description,
            ModuleDescription = string.Format(
                "Address {0}.{1}.{2}",
                x.DRARAVANSite, x.DNASSP,
                x.DRARAVANIoPair >> 16 == 1 ? x.DRARAVANIoPair & 0xffff : x.DRARAVANIoPair >> 16
            )
        }));

        var elevatorPredicate = PredicateBuilder.New<Elevator>(x => true);

        if (items.Any())
        {
            var inner = PredicateBuilder.New<Elevator>(false);
            foreach (var item in items) inner = inner.Or(x => x.ElevatorGuid == item);
            elevatorPredicate = elevatorPredicate.And(inner);
        }

        var elevators = await _operatorRights
            .SecureFor(_context.Elevators,"HardwareConfig")
            .Include(x => x.DRARAVANIoOutput)
            .Where(elevatorPredicate)
            .ToArrayAsync();

        output.AddRange(elevators.Select(x => new AccessLevelGroupItem
        {
            Site = x.DRARAVANSite,
            Controller = x.DNASSP,
            Door = 0x020000 | x.ElevatorNumber,
            IsElevator = true,
            UniqueKey = x.ElevatorGuid,
            ParentKey = x.OutputGuid,
            ControllerDescription = x.DRARAVANIoOutput.Description,
            ModuleDescription = $"Address {x.DRARAVANSite}.{x.DNASSP}.E{x.ElevatorNumber}"
        }));

        return output;
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        // Each group row points either to a door (DoorKey, output key) or to an elevator
        // (ElevatorKey, which is also used as the parent key). Rows with neither are shown as raw
        // "Device" entries further down.
        var items = _context.AccessLevelGroupDoor
            .Where(sg => sg.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
            .Select(group => new
            {
                SiteId = group.DRARAVANSite,
                ControllerId = group.DNASSP,
                DoorId = group.DoorID,
                group.DoorKey,
                group.ElevatorKey,
                ParentKey = group.DoorKey == default ? group.ElevatorKey : group.IssueOutputKey
            });

        var doors = await _context.Doors
            .Where(door => items.Any(item =>
                item.DoorKey == door.DoorGuid && item.ParentKey == door.OutputGuid))
            .Include(x => x.DRARAVANIoOutput)
            .Select(door => new
            {
                IsElevator = false,
                SiteId = door.DRARAVANSite,
                ControllerId = door.DNASSP,
                DoorId = door.DRARAVANIoPair,
                DoorKey = door.DoorGuid,
                ParentKey = door.OutputGuid,
                FloorGroupId = (int?)null,
                door.DRARAVANIoOutput.Description,
                door.SecurityLevel,
                TimeScheduleSet = (int?)null,
                TimeScheduleId = door.UnlockDuring,
            })
            .Union(_context.Elevators
                .Where(elevator => items.Any(item =>
                    item.ElevatorKey == elevator.ElevatorGuid && item.ParentKey == elevator.OutputGuid))
                .Include(x => x.DRARAVANIoOutput)
                .Select(door => new
                {
                    IsElevator = true,
                    SiteId = door.DRARAVANSite,
                    ControllerId = door.DNASSP,
                    DoorId = 0x020000 | door.ElevatorNumber,
                    DoorKey = door.ElevatorGuid,
                    ParentKey = door.OutputGuid,
                    door.FloorGroupId,
                    door.DRARAVANIoOutput.Description,
                    door.SecurityLevel,
                    TimeScheduleSet = (int?)null,
                    TimeScheduleId = (int?)null
                }))
            .ToArrayAsync();

        // Rows are joined back on the (key, parent) pair. Elevator rows in this query are stored
        // with ElevatorKey, not DoorKey, so they only match if a key was stored there too.
        var doorItems = doors.Join(items, x => new { x.DoorKey, x.ParentKey }, x => new { x.DoorKey, x.ParentKey },
            (door, item) => new AccessLevelGroupItem
            {
                Site = item.SiteId,
                Controller = item.ControllerId,
                Door = item.DoorId,
                IsElevator = door.IsElevator,
                UniqueKey = door.DoorKey,
                ParentKey = door.ParentKey,
                TimeScheduleSet = door.TimeScheduleSet,
                TimeScheduleId = door.TimeScheduleId,
                TimeScheduleGroupId = null,
                FloorGroupId = door.FloorGroupId,
                TimeScheduleType = TimeScheduleType.NONE,
                SecurityLevel = door.SecurityLevel,
                ControllerDescription = door.Description,
                ModuleDescription = string.Format(
                    "Address {0}.{1}.{2}",
                    item.SiteId,
                    item.ControllerId,
                    door.IsElevator
                        ? $"E{door.DoorId & 0xffff}"
                        : door.DoorId >> 16 == 1
                            ? $"D{door.DoorId & 0xffff}"
                            : $"D{door.DoorId >> 16}"
                )
            }).ToArray();

        foreach (var item in items.Where(x => x.DoorKey == default && x.ElevatorKey == default))
            doorItems = doorItems.Append(new AccessLevelGroupItem
            {
                Site = item.SiteId,
                Controller = item.ControllerId,
                Door = item.DoorId,
                IsElevator = false,
                UniqueKey = item.DoorKey,
                ParentKey = item.ParentKey,
                TimeScheduleSet = null,
                TimeScheduleId = 0,
                TimeScheduleGroupId = null,
                FloorGroupId = 0,
                TimeScheduleType = TimeScheduleType.NONE,
                SecurityLevel = 0,
                ControllerDescription = "Door",
                ModuleDescription = $"Device {item.SiteId}.{item.ControllerId}.{item.DoorId}"
            }).ToArray();
        
        foreach(var item in doorItems)
        {
            // Runs one query per item. Category 12 records hold the auth code and the XCP flag for
            // this group's entries.
            var authRecord = (await _context.AccessGroupEntities.FirstOrDefaultAsync(ae => 
                                  ae.AuthCategory == 12 && ae.SiteId == item.Site && ae.SspId == item.Controller && ae.DevIdDevType == item.Door && ae.AccessGroup == accessLevelGroup.AccessLevelGroupID));
            
            if(authRecord is null)
                _logger.LogWarning($"Cannot find GROUP association for {item.Site}.{item.Controller}.{item.Door}.");
            
            // An auth code of null or 0 shows nothing. Otherwise it shows "=code", with "(D)"
            // appended when the group uses duress.
            item.AuthorisationCode = (authRecord?.AuthCode is null
                                      ? string.Empty
                                      : authRecord.AuthCode == 0
                                        ? string.Empty
                                        : $"={authRecord.AuthCode}") + (accessLevelGroup.UseDuress == true ? "(D)" : "");

            item.XcpRequired = authRecord is not null ? (authRecord.XcpRequired is not null && (bool)authRecord.XcpRequired) : false;
        }
        
        return doorItems;
    }
    
    /// <summary>
    /// Unions unassigned doors (once through the output guid, once through the input guid) and
    /// unassigned elevators. It then appends every elevator the operator may see, plus secured
    /// unassigned doors, so items can appear more than once.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
    {
        var doors = _context.AccessLevelGroupDoor
            .GroupBy(ag => new { ag.AccessLevelGroupID, ag.DRARAVANSite, ag.DNASSP, ag.DoorKey, ag.ElevatorKey },
                (key, value) => key)
            .Select(group => new
            {
                group.AccessLevelGroupID,
                group.DoorKey,
                group.ElevatorKey,
                ParentKey = group.DoorKey == default ? group.ElevatorKey : default
            });

        var result = await _context.Doors
            .Where(door => !doors.Any(grp => grp.DoorKey == door.DoorGuid && grp.ParentKey == door.OutputGuid))
            .Include(x => x.DRARAVANIoOutput)
            .Select(door => new
            {
                IsElevator = false,
                SiteId = door.DRARAVANSite,
                ControllerId = door.DNASSP,
                DoorId = door.DRARAVANIoPair,
                DoorKey = door.DoorGuid,
                ParentKey = door.OutputGuid,
                FloorGroupId = (int?)null,
                door.DRARAVANIoOutput.Description,
                door.SecurityLevel,
                TimeScheduleSet = (int?)null,
                TimeScheduleId = door.UnlockDuring
            }).Union(_context.Doors
                .Where(door => !doors.Any(grp => grp.DoorKey == door.DoorGuid && grp.ParentKey == door.InputGuid))
                .Include(x => x.DRARAVANIoInput)
                .Select(door => new
                {
                    IsElevator = false,
                    SiteId = door.DRARAVANSite,
                    ControllerId = door.DNASSP,
                    DoorId = door.DRARAVANIoPair,
                    DoorKey = door.DoorGuid,
                    ParentKey = door.InputGuid,
                    FloorGroupId = (int?)null,
                    door.DRARAVANIoInput.Description,
                    door.SecurityLevel,
                    TimeScheduleSet = (int?)null,
                    TimeScheduleId = door.UnlockDuring
                }))
            .Union(_context.Elevators
                .Where(door => !doors.Any(grp => grp.ElevatorKey == door.ElevatorGuid))
                .Include(x => x.DRARAVANIoOutput)
                .Select(door => new
                {
                    IsElevator = true,
                    SiteId = door.DRARAVANSite,
                    ControllerId = door.DNASSP,
                    DoorId = 0x020000 | door.ElevatorNumber,
                    DoorKey = door.ElevatorGuid,
                    ParentKey = door.OutputGuid,
                    door.FloorGroupId,
                    door.DRARAVANIoOutput.Description,
                    door.SecurityLevel,
                    TimeScheduleSet = (int?)null,
                    TimeScheduleId = (int?)null
                }))
            .OrderBy(x => x.SiteId)
            .ThenBy(x => x.ControllerId)
            .Select(x => new AccessLevelGroupAvailableItem
            {
                Site = x.SiteId,
                Controller = x.ControllerId,
                Door = x.DoorId,
                IsElevator = x.IsElevator,
                UniqueKey = x.DoorKey,
                ParentKey = x.ParentKey,
                ControllerDescription = x.Description,
                ModuleDescription = string.Format(
                    "Address {0}.{1}.{2}",
                    x.SiteId,
                    x.ControllerId,
                    x.IsElevator
                        ? $"E{x.DoorId & 0xffff}"
                        : x.DoorId >> 16 == 1
                            ? $"D{x.DoorId & 0xffff}"
                            : $"D{x.DoorId >> 16}"
                )
            }).ToArrayAsync();

        (await _operatorRights.SecureFor(_context.Elevators, "HardwareConfig")
             .Include(x => x.DRARAVANIoOutput)
             .ToListAsync())
            .ForEach(elevator => result = result.Append(new AccessLevelGroupAvailableItem()
            {
                Site = elevator.DRARAVANSite,
                Controller = elevator.DNASSP,
                Door = 0x020000 | elevator.ElevatorNumber,
                IsElevator = true,
                UniqueKey = elevator.ElevatorGuid,
                ParentKey = elevator.OutputGuid,
                ControllerDescription = elevator.DRARAVANIoOutput.Description, 
                ModuleDescription = $"Address {elevator.DRARAVANSite}.{elevator.DNASSP}.E{elevator.ElevatorNumber}"
            }).ToArray());

        (await _operatorRights.SecureFor(_context.Doors)
             .Where(x => !doors.Any(grp => grp.DoorKey == x.DoorGuid))
             .Include(x => x.DRARAVANIoOutput)
             .ToListAsync())
            .ForEach(door => result = result.Append(new AccessLevelGroupAvailableItem()
            { 
                Site = door.DRARAVANSite,
                Controller = door.DNASSP,
                Door = door.DRARAVANIoPair,
                IsElevator = false,
                UniqueKey = door.DoorGuid,
                ParentKey = door.OutputGuid,
                ControllerDescription = door.DRARAVANIoOutput.Description,
                ModuleDescription = string.Format("Address {0}.{1}.{2}", door.DRARAVANSite, door.DNASSP,
                    door.DRARAVANIoPair >> 16 == 1 ? door.DRARAVANIoPair & 0xffff : door.DRARAVANIoPair >> 16)
            }).ToArray());
        
        return result;
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force)
    {
        // Takes the schedule and floor group settings from the group's first row. With an empty
        // group, info is null and the info!.Value reads below throw when the query runs.
        var info = _context.AccessLevelGroupDoor
            .Where(sg => sg.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
            .Select(x => x.Info)
            .FirstOrDefault();

        var newItems = new List<MapItem>();

        foreach (var item in items)
        {
            var door = await _context.Doors
                .Where(x => x.DoorGuid == item.DoorKey && x.OutputGuid == item.ParentKey)
                .Select(x => new MapItem(
                    x.DRARAVANSite,
                    x.DNASSP,
                    x.DRARAVANIoPair,
                    x.DoorGuid,
                    x.OutputGuid,
                    false,
                    info!.Value.TimeScheduleSet,
                    info!.Value.TimeScheduleId,
                    info!.Value.FloorGroupId,
                    x.SecurityLevel,
                    x.DRARAVANIoOutput.Description
                ))
                .FirstOrDefaultAsync();

            // Falls back to matching the door through its input guid when the output-guid match
            // finds nothing.
            door ??= await _context.Doors
                .Where(x => x.DoorGuid == item.DoorKey && x.InputGuid == item.ParentKey)
                .Select(x => new MapItem(
                    x.DRARAVANSite,
                    x.DNASSP,
                    x.DRARAVANIoPair,
                    x.DoorGuid,
                    x.InputGuid,
                    false,
                    info!.Value.TimeScheduleSet,
                    info!.Value.TimeScheduleId,
                    info!.Value.FloorGroupId,
                    x.SecurityLevel,
                    x.DRARAVANIoInput.Description
                ))
                .FirstOrDefaultAsync();

            MapItem? elevator = default;
            // A forced add that matched no door also tries the key as an elevator guid. The
            // fallback after it treats the parent key as the elevator guid.
            if (force && door is null)
            {
                elevator = await _context.Elevators
                    .Where(x => x.ElevatorGuid == item.DoorKey)
                    .Select(x => new MapItem(
                        x.DRARAVANSite,
                        x.DNASSP,
                        0x020000 | x.ElevatorNumber,
                        x.ElevatorGuid,
                        x.OutputGuid,
                        true,
                        info!.Value.TimeScheduleSet,
                        null,
                        x.FloorGroupId,
                        x.SecurityLevel,
                        x.DRARAVANIoOutput.Description
                    ))
                    .FirstOrDefaultAsync();
            }

            elevator ??= await _context.Elevators
                .Where(x => x.ElevatorGuid == item.ParentKey)
                .Select(x => new MapItem(
                    x.DRARAVANSite,
                    x.DNASSP,
                    0x020000 | x.ElevatorNumber,
                    (Guid)item!.DoorKey!,
                    x.ElevatorGuid,
                    true,
                    info!.Value.TimeScheduleSet,
                    null,
                    x.FloorGroupId,
                    x.SecurityLevel,
                    x.DRARAVANIoOutput.Description
                ))
                .FirstOrDefaultAsync();

            var candidates = new List<MapItem>();
            if (door is not null)
                candidates.Add(door);

            if (elevator is not null)
                candidates.Add(elevator);

            // When nothing matches, a placeholder device row is built from the raw site,
            // controller and door numbers. This needs all three values to be set, or Value throws.
            if (candidates.Count == 0)
            {
                var site = item.Site!.Value;
                var controller = item.Controller!.Value;
                var doorId = item.Door!.Value;

                candidates.Add(new MapItem(
                    site, controller, doorId, default, default,
                    false,
                    info!.Value.TimeScheduleSet, info!.Value.TimeScheduleId,
                    info!.Value.FloorGroupId,
                    SecurityLevel.NoAccess,
                    $"Device {site}.{controller}.{doorId}"
                ));
            }

            newItems.AddRange(candidates);
        }

        // Picks existing rows of this group with no door key whose DoorID matches the legacy
        // encoded form of a requested door. Those rows are upgraded in place further down rather
        // than inserted again.
        var success = _context.AccessLevelGroupDoor
            .Where(sg => sg.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
            .Where(x => newItems.Any(y => y.Site == x.DRARAVANSite
                                          && y.Controller == x.DNASSP
                                          && ((int)new PackedAccessLevel(y.Site, y.Controller, y.Door) == x.DRARAVANIoPair
                                              || (!y.IsElevator && x.DoorID == y.Door))
                                          && (y.IsElevator && y.UniqueKey == default || y.UniqueKey == x.DoorKey)))
            .Where(x => x.DoorKey == default
                        && newItems
                            .Where(y => !y.IsElevator)
                            .Any(y => y.Door == 0x020000 + ((0xC00000 + (y.Site << 17) + (y.Controller << 9)) | (y.Door & 0x00FFFF)))
                        && newItems
                            .Where(y => !y.IsElevator)
                            .Any(y => x.DoorID == 0x020000 + ((0xC00000 + (y.Site << 17) + (y.Controller << 9)) | (y.Door & 0x00FFFF))))
            .ToList();

        // Rewrites each matched legacy row's DoorID to the packed value of its requested item.
        // First throws if no requested item matches, but the filter above guarantees at least one
        // does.
        success
            .ForEach(x => x.DoorID = newItems
                .Where(y => !y.IsElevator)
                .Where(y => y.Door == 0x020000 + ((0xC00000 + (x.DRARAVANSite << 17) + (x.DNASSP << 9)) | (x.DoorID & 0x00FFFF)))
                .Select(y => (int)new PackedAccessLevel(y.Site, y.Controller, y.Door))
                .First());

        var errors = false;
        if (success.Any())
        {
            await _context.SaveChangesAsync();

            // Keeps only the requested items that a matched row already covers. If none are left,
            // every request was handled by the in-place rewrite and the method returns an empty
            // list.
            newItems.RemoveAll(x => !success
                .Select(y => new
                {
                    y.DRARAVANSite,
                    y.DNASSP,
                    DoorId = y.DoorID,
                    y.DoorKey,
                    y.ElevatorKey
                })
                .Any(y => x.Site == y.DRARAVANSite
                          && x.Controller == y.DNASSP
                          && (x.Door == y.DoorId || x.Door == (0x020000 | y.DoorId))
                          && (y.ElevatorKey == default || x.UniqueKey == y.ElevatorKey)));

            if (newItems.Count == 0)
                return Array.Empty<AccessLevelGroupItem>();

            // Some requested items were already present as rows, so the call ends with a
            // validation error after saving, even though the other items are still added.
            errors = true;
        }

        var timeScheduleAndFloorGroupValidations = await ValidateTimeSchedules(items);

        var countChanged = newItems.Count;
        // Items whose security level is higher than the operator's level are dropped without
        // notice. The count comparison below is the only place this turns into an error.
        newItems.RemoveAll(x => x.SecurityLevel > _operatorRights.Level);
        errors = errors || countChanged != newItems.Count;
        IEnumerable<AccessLevelGroupItem>? savedItems = null;
        if (newItems.Count > 0)
        {
            // Controllers listed here are left out of the download queue. The query returns an
            // empty list when the table is missing (SQL error 208).
            var downloadOnDemand = (await ExemptFromDownloadOnDemand()).Item2.Select(x => (x.Site, x.Controller));

            // Retries the insert, each time dropping the items named in a failed
            // DbUpdateException's entries. The loop stops once an attempt succeeds, when only one
            // item is left, or when an attempt removes nothing.
            while (true)
            {
                try
                {
                    _context.AccessLevelGroupDoor.AddRange(newItems.Select(x => new AccessLevelGroupDoor
                    {
                        AccessLevelGroupID = accessLevelGroup.AccessLevelGroupID,
                        DRARAVANSite = x.Site,
                        DNASSP = x.Controller,
                        DoorID = x.Door >> 16 == 1 ? x.Door & 0xffff : x.Door,
                        DoorKey = x.IsElevator ? null : x.UniqueKey,
                        ElevatorKey = x.IsElevator ? x.UniqueKey : null,
                        IssueOutputKey = x.IsElevator ? null : (Guid?)x.ParentKey,
                        IssueInputKey = x.IsElevator ? null : x.Door >> 16 == 0 ? (Guid?)x.ParentKey : null,
                        FloorGroupId = x.IsElevator ? x.FloorGroupId : null,
                        TimeScheduleSet = x.IsElevator ? (int)TimeScheduleType.NONE : 0,
                        TimeScheduleID = x.IsElevator ? null : x.TimeScheduleId
                    }));

                    var remapped = newItems.Select(mapItem =>
                        new
                        {
                            mapItem!.Site,
                            mapItem.Controller,
                            mapItem.UniqueKey,
                            mapItem.IsElevator,
                            mapItem.Description,
                            Door = mapItem.IsElevator ? mapItem.Door & 0xffff : mapItem.Door,
                            Type = mapItem.IsElevator ? Globals.ElevatorType : Globals.DoorType
                        })
                        .GroupBy(x => new { x.Type, x.UniqueKey, x.IsElevator, x.Site, x.Controller },
                            (mapItem, group) => new
                            {
                                mapItem.Type,
                                Details = group,
                                Users = _context.AccessGroups
                                    .Include(x => x.AccessGroup)
                                        .ThenInclude(x => x.AccessGroupDetailsLinks)
                                            .ThenInclude(x => x.AccessGroup)
                                                .ThenInclude(x => x.Credentials)
                                                    .ThenInclude(x => x.CredentialActiveData)
                                                .ThenInclude(x => x.Details)
                                                    .ThenInclude(x => x.User)
                                                .ThenInclude(x => x.Details)
                                                .ThenInclude(x => x.XC)
                                        .ThenInclude(x => x.AccessGroupDetailsLinks)
                                            .ThenInclude(x => x.AccessGroup)
                                                .ThenInclude(x => x.AccessGroupDetail)
                                        .ThenInclude(x => x.AccessGroupDetailsLinks)
                                            .ThenInclude(x => x.AccessGroup)
                                                .ThenInclude(x => x.Elevators)
                                        .ThenInclude(x => x.AccessGroupDetailsLinks)
                                            .ThenInclude(x => x.AccessGroup)
                                                .ThenInclude(x => x.Doors)
                                    .Where(x => x.AccessGroup is not null)
                                    .Where(x => x.AuthCode != null)
                                    .Where(x => x.AccessGroup!.AccessGroupDetailsLinks
                                        .Any(ag => (mapItem.IsElevator
                                                       ? ag.AccessGroup!.Elevators!.Any(
                                                           elevator => elevator.ElevatorGuid == mapItem.UniqueKey)
                                                       : ag.AccessGroup!.Doors!.Any(
                                                           door => door.DoorGuid == mapItem.UniqueKey))))
                                    .Select(authorisation => authorisation.AccessGroup)
                                    .ToList(),
                                Source = mapItem.IsElevator
                                    ? _context.Elevators.Where(x => x.ElevatorGuid == mapItem.UniqueKey)
                                        .Include(x => x.DRARAVANIoOutput)
                                        .Select(elevator => elevator.DRARAVANIoOutput.Description)
                                        .FirstOrDefault()
                                    : _context.Doors.Where(x => x.DoorGuid == mapItem.UniqueKey)
                                        .Include(x => x.DRARAVANIoOutput)
                                        .Select(door => door.DRARAVANIoOutput.Description)
                                        .FirstOrDefault(door => door!.Length > 0 || group.First().Door << 16 < 0x0FF0000),
                                ItemType = mapItem.IsElevator ? "ELEVATOR" : "DOOR"
                            })
                        .ToList();

                    // An item counts as a duplicate when another access group with an auth code
                    // already references the same door or elevator guid.
                    var duplicateItems = remapped.Where(x => x.Users.Any(y => y.AccessLevelGroupID != accessLevelGroup.AccessLevelGroupID)).ToList();

                    if (duplicateItems.Any(x => x.Details.Any()))
                    {
                        // The continuation indent of 58 spaces lines up the list of duplicates
                        // inside the message text below.
                        var duplicates = string.Join(",\n" + string.Concat(Enumerable.Repeat(" ", 58)),
                            duplicateItems.Select(x => $"{x.ItemType} '{x.Source!.Trim()} >> " 
                                                       + $"{x.Details.First().Description!.Trim()}'"));
                        // This exception is thrown after AddRange but before SaveChangesAsync, so
                        // the new rows stay tracked and are not yet saved.
                        throw new ValidationException(nameof(items), new[]
                        {
                            new ValidationFailure(nameof(items), 
                                $"The item has been added succesfully. However, the selected {(duplicateItems.Count> 1 ? "items have" : "item has")} already been assigned to another " +
                                $"Access Group ({string.Join(", ", duplicateItems.SelectMany(x => x.Users.ConvertAll(y => y.AccessGroupDescription)).Distinct())}).\n" + 
                                $"{string.Concat(Enumerable.Repeat(" ", 7))}{duplicates}\n" + 
                                $"{string.Concat(Enumerable.Repeat(" ", 7))}The associated users for this item still have access to it through its original Access Group assignment.")
                        });
                    }

                    var elevators = _context.Elevators.Where(elevator =>
                        remapped
                            .Where(x => x.ItemType == Globals.ElevatorType)
                            .SelectMany(x => x.Details)
                            .Any(mapItem =>
                                mapItem.Controller == elevator.DNASSP &&
                                mapItem.Site == elevator.DRARAVANSite &&
                                mapItem.UniqueKey == elevator.ElevatorGuid)).ToList();

                    // The group's floor group is written back to the elevator itself, with 0 used
                    // when the group has none. This changes every group that uses the same
                    // elevator.
                    elevators.ForEach(x => x.FloorGroupId = (int?)info!.Value.FloorGroupId ?? 0);

                    var doors = _context.Doors
                        .Where(door => remapped
                            .Where(x => x.ItemType == Globals.DoorType)
                            .SelectMany(x => x.Details)
                            .Any(mapItem =>
                                mapItem.Controller == door.DNASSP &&
                                mapItem.Site == door.DRARAVANSite &&
                                mapItem.UniqueKey == door.DoorGuid &&
                                mapItem.Door % 65536 == door.DRARAVANIoPair % 65536)).ToList();

                    // Copies the group's time schedule onto the door's own UnlockDuring, which
                    // affects the door everywhere it is used.
                    doors.ForEach(x => x.UnlockDuring = info!.Value.TimeScheduleId);

                    await _context.SaveChangesAsync();

                    await ProcessAccessLevelGroupChanges(accessLevelGroup.AccessLevelGroupID, newItems.Where(x => !downloadOnDemand.Contains((x.Site, x.Controller))).Select(x => new DownloadItem(x.Site, x.Controller, x.Door)));
                    break;
                }
                catch (DbUpdateException ex)
                {
                    if (newItems.Count == 1)
                        throw;

                    _logger.LogError($"Some items could not be added to the Access Group. Skipping problematic items.", ex);
                    var before = newItems.Count;

                    // Removes the items whose rows appear in the failed entries. If nothing was
                    // removed, the same error would repeat forever, so the exception is rethrown
                    // instead.
                    newItems.RemoveAll(x => ex.Entries.Any(y =>
                    {
                        if (y.Entity is AccessLevelGroupDoor access)
                        {
                            return access.DRARAVANSite == x.Site
                                   && access.DNASSP == x.Controller
                                   && (x.IsElevator
                                       ? access.ElevatorKey == x.UniqueKey
                                       : access.DoorKey == x.UniqueKey
                                       && access.DoorID == (int)new PackedAccessLevel(x.Site, x.Controller, x.Door));
                        }

                        return false;
                    }));

                    if (before != newItems.Count)
                        continue;

                    throw;
                }
            }

            foreach (var failure in timeScheduleAndFloorGroupValidations)
                _audit.AddAuditDetail(failure.PropertyName, failure.ErrorMessage, AuditPropertyTypeCode.Warning);

            savedItems = await GetItems(accessLevelGroup);
            // The items are already saved and queued at this point. The exception only reports
            // that part of the request was dropped, and it skips the UpdateEvent call below.
            if (errors)
                throw new ValidationException(nameof(items), new[]
                {
                    new ValidationFailure(nameof(items), $"Item(s) {string.Join(", ", newItems.Select(x => x.Description))} " +
                                                         $"added with errors. Not all items successfully added to Access Level Group.")
                });

            await _context.UpdateEvent(accessLevelGroup.AccessLevelGroupID, accessLevelGroup.Description,
                ChangeEvent.ChangeAccessLevelGroupItems);
        }

        var timeScheduleAndFloorGroupValidationsReport = 
            (timeScheduleAndFloorGroupValidations.Count() == 1)
            ? "Item has been added successfully. The validation message is as followed.\n" 
            : $"Items have been added successfully, {timeScheduleAndFloorGroupValidations.Count()} of which have warning messages.\n";
        var headerPHaser = string.Concat(Enumerable.Repeat(" ", 9));
        
        _audit.AddAuditDetail(timeScheduleAndFloorGroupValidations.Any(x => x.PropertyName == ValidationFailure.ERROR_MESSAGE)
            ? headerPHaser + timeScheduleAndFloorGroupValidationsReport +
              string.Join("\n" + headerPHaser, timeScheduleAndFloorGroupValidations.Select(x => headerPHaser + x.ErrorMessage)).Humanize()
            : headerPHaser + "Items have been added successfully.",
            timeScheduleAndFloorGroupValidations.Any(x => x.PropertyName == ValidationFailure.ERROR_MESSAGE) ? API.DataObjects.Audit.Level.Warning : API.DataObjects.Audit.Level.Data,
            API.DataObjects.Audit.Action.DevicesAdded, target: $" to Access Level Group {accessLevelGroup.Description}");
        
        // The result is re-read only when no insert ran. After a successful insert the list read
        // earlier is returned.
        return savedItems ?? await GetItems(accessLevelGroup);
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        var items = await GetItems(accessLevelGroup);
        var accessLevelGroupDoors =
            _context.AccessLevelGroupDoor.Where(ag => ag.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID);

        // Saves the group's rows first, then removes the category 12 auth records for this group
        // in a second save.
        _context.AccessLevelGroupDoor.RemoveRange(accessLevelGroupDoors);
        await _context.SaveChangesAsync();

        _context.AccessGroupEntities.RemoveRange(_context.AccessGroupEntities.Where(x => x.AccessGroup == accessLevelGroup.AccessLevelGroupID && x.AuthCategory == 12));
        await _context.SaveChangesAsync();

        await _context.LogHardwareConfigurationChanges("AccessLevelGroup", accessLevelGroup.AccessLevelGroupID,
            accessLevelGroup.Description, "Access level group deleted.");

        return items;
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(API.DataObjects.AccessLevelGroup accessLevelGroup,
        IEnumerable<Guid> items)
    {
        var candidates = await CannotAssign(items);
        var accessLevelGroupDoors =
            _context.AccessLevelGroupDoor.Where(ag => ag.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID);

        // Doors are matched by their own key and elevators by their parent key. Elevator numbers
        // lose the 0x020000 tag before comparison.
        var items2Delete = candidates
            .Where(x => !x.IsElevator && items.Contains(x.UniqueKey) || x.IsElevator && items.Contains(x.ParentKey))
            .Select(x => new ItemsToDelete(x.Site, x.Controller,
                x.IsElevator
                    ? x.Door & 0xffff
                    : x.Door >> 16 == 1
                        ? x.Door & 0xffff
                        : x.Door, x.UniqueKey, x.ModuleDescription, x.ParentKey, x.IsElevator, default))
            .Select(x => new ItemsToDelete(x.SiteId, x.ControllerId, x.DoorId, x.DoorKey, x.DoorDescription,
                x.ParentKey, x.IsElevator, GetSecurityLevel(_context, x.Type, x.DoorKey, accessLevelGroup.AccessLevelGroupID)))
            .ToList();

        // Items above the operator's security level are kept, not deleted, and no error is raised.
        items2Delete.RemoveAll(x => x.SecurityLevel > _operatorRights.Level);

        _context.AccessLevelGroupDoor.RemoveRange(accessLevelGroupDoors.Where(x => 
            x.DoorKey != default && items2Delete.Any(y => x.DRARAVANSite == y.SiteId
                                           && x.DNASSP == y.ControllerId
                                           && x.DoorKey == y.DoorKey) ||
            x.ElevatorKey != default && items2Delete.Any(y => x.DRARAVANSite == y.SiteId
                                           && x.DNASSP == y.ControllerId
                                           && x.ElevatorKey == y.DoorKey)));
        await _context.SaveChangesAsync();

        var deleted = await GetItems(accessLevelGroup);

        await _context.LogHardwareConfigurationChanges("AccessLevelGroup", accessLevelGroup.AccessLevelGroupID,
            accessLevelGroup.Description, "Access group items deleted.");

        foreach (var deletedItem in items2Delete)
        {
            _audit.AddAuditDetail(deletedItem.DoorDescription, $"{deletedItem.Type} {deletedItem.ControllerId}.{deletedItem.DoorId} deleted.");
        }

        return deleted;
    }
    
    public async Task<IEnumerable<AccessLevelGroupItem>> EditItems(API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
    {
        // Materialises the items so that the repeated Any and First calls below see a single
        // enumeration.
        items = items.ToArray();
        var validationFailures = (await ValidateTimeSchedules(items)).ToList();
        var accessLevelGroupDoors =
            _context.AccessLevelGroupDoor.Where(ag => ag.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID);

        var doorsUpdated = accessLevelGroupDoors.Where(x => x.DoorKey != default && items.Any(y =>
            x.DRARAVANSite == y.Site
            && x.DNASSP == y.Controller
            && x.DoorKey == y.DoorKey));

        await doorsUpdated.ForEachAsync(x =>
        {
            // The door number cannot be changed by editing. A mismatch only adds a warning, and
            // the schedule is still updated.
            if (x.DoorID != items.First(y => y.Controller == x.DNASSP && y.Site == x.DRARAVANSite && y.DoorKey == x.DoorKey)
                    .Door)
                validationFailures.Add(new ValidationFailure(nameof(items), 
                    $"Differing door numbers have been provided for item {x.DRARAVANSite}.{x.DNASSP}.{x.DoorID & 0xffff}."
                    + $" The correct door number for this item is {x.DoorID & 0xffff}, please delete and re-add the item if you wish to change it."));
            
            x.FloorGroupId = null;
            x.TimeScheduleID = items.First(y =>
                y.Controller == x.DNASSP && y.Site == x.DRARAVANSite && y.DoorKey == x.DoorKey).TimeScheduleId;
        });

        var elevatorsUpdated = accessLevelGroupDoors.Where(x => x.ElevatorKey != default && items.Any(y =>
            x.DRARAVANSite == y.Site
            && x.DNASSP == y.Controller
            && x.ElevatorKey == y.DoorKey));

        await elevatorsUpdated.ForEachAsync(x =>
        {
            if ((x.DoorID & 0xffff) != items.First(y => y.Controller == x.DNASSP && y.Site == x.DRARAVANSite && y.DoorKey == x.ElevatorKey).Door)
                validationFailures.Add(new ValidationFailure(nameof(items), 
                    $"Differing elevator numbers have been provided for item {x.DRARAVANSite}.{x.DNASSP}.E{x.DoorID & 0xffff}."
                    + $" The correct elevator number for this item is {x.DoorID & 0xffff}, please delete and re-add the item if you wish to change it."));
            // Value throws when the matching item has no site or controller. The filter above only
            // matched items where both are set.
            x.FloorGroupId = items.First(y => y.Controller.Value == x.DNASSP && y.Site.Value == x.DRARAVANSite && y.DoorKey == x.ElevatorKey).FloorGroupId;
        });

        var edits = _context.AccessLevelGroupDoor
            .Where(sg => sg.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
            .Where(x => items.Any(y => y.Site == x.DRARAVANSite
                                       && y.Controller == x.DNASSP
                                       && (y.Door == x.DoorID
                                           || y.Door == (0x020000 | x.DoorID))
                                       && (y.IsElevator && y.DoorKey == default || y.DoorKey == x.DoorKey)))
            .Where(x => x.DoorKey == default
                        && items
                            .Where(y => !y.IsElevator)
                            .Any(y => y.Door == 0x020000 + ((0xC00000 + (y.Site << 17) + (y.Controller << 9)) | (y.Door & 0x00FFFF)))
                        && items
                            .Where(y => !y.IsElevator)
                            .Any(y => x.DoorID == 0x020000 + ((0xC00000 + (y.Site << 17) + (y.Controller << 9)) | (y.Door & 0x00FFFF))))
            .ToList();
        
        edits
            .ForEach(x => x.DoorID = items.Where(y => !y.IsElevator)
                .First(y => y.Door == 0x020000 + ((0xC00000 + (x.DRARAVANSite << 17) + (x.DNASSP << 9)) | (x.DoorID & 0x00FFFF))).PackedAccessLevel);
        
        // Count() runs each query again against the database. The ForEachAsync changes above are
        // already tracked.
        if (edits.Count > 0 || elevatorsUpdated.Count() > 0 || doorsUpdated.Count() > 0)
        {
            _context.AccessLevelGroupDoor.UpdateRange(edits);
            _context.AccessLevelGroupDoor.UpdateRange(elevatorsUpdated);
            _context.AccessLevelGroupDoor.UpdateRange(doorsUpdated);
            await _context.SaveChangesAsync();

            var downloadOnDemand = (await ExemptFromDownloadOnDemand()).Item2.Select(x => (x.Site, x.Controller));
            // Only the legacy rows that were rewritten are queued for download. Schedule and floor
            // group edits alone queue nothing.
            await ProcessAccessLevelGroupChanges(accessLevelGroup.AccessLevelGroupID,
                edits
                    .Where(x => !downloadOnDemand.Contains((x.DRARAVANSite, x.DNASSP)))
                    .Select(x => new DownloadItem(x.DRARAVANSite, x.DNASSP, x.DoorID)));

            var headerPHaser = string.Concat(Enumerable.Repeat(" ", 9));
            var timeScheduleAndFloorGroupValidations = validationFailures.Count() == 1
                ? "Items have still been updated. The validation message is as followed.\n"
                : $"Items have still been updated, however, {validationFailures.Count()} of these items have warning messages.\n";

            var x = _audit.AddAuditDetail(
                validationFailures.Any(x => x.PropertyName == ValidationFailure.ERROR_MESSAGE)
                    ? headerPHaser + timeScheduleAndFloorGroupValidations
                      + string.Join("\n" + headerPHaser, validationFailures.Select(x => headerPHaser + x.ErrorMessage))
                            .Humanize()
                    : "Items have been successfully updated."
            );
            
            x.Level = validationFailures.Any(x => x.PropertyName == ValidationFailure.ERROR_MESSAGE)
                ? API.DataObjects.Audit.Level.Warning
                : API.DataObjects.Audit.Level.Data;
        }
        
        var doorItems = items.Select(x => new AccessLevelGroupItem()
            {
                Site = x.Site,
                Controller = x.Controller,
                Door = x.Door,
                IsElevator = x.IsElevator,
                UniqueKey = (Guid)x.DoorKey!,
                ParentKey = x.ParentKey,
                TimeScheduleSet = x.TimeScheduleSet,
                TimeScheduleId = x.TimeScheduleId,
                FloorGroupId = x.FloorGroupId
            }).ToArray();
        
        return doorItems;
    }

    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        // Builds site, controller and a door-to-schedule map. A repeated door for the same site
        // and controller makes ToDictionary throw.
        var itemsGrouped = items.GroupBy(x => x.Site, (key, value) =>
            new { Site = key, Value = value.GroupBy(x => x.Controller, (key, value) => new { Controller = key, Items = value }) });
            
        var timeSchedulesForAlg = itemsGrouped.Select(site => site.Value.Select(controllerGroup => new
            {
                Site = site.Site,
                Controller = controllerGroup.Controller,
                Items = controllerGroup.Items.ToDictionary(x => x.Door, x => x.TimeScheduleId)
            })).SelectMany(x => x).SelectMany(x => x.Items.Select(item => (x.Site, x.Controller, item.Key, item.Value))).ToArray();

        // Collects the schedule or floor group stored in the database for each requested door and
        // elevator. Any value other than 0 or null produces a single combined warning.
        IEnumerable<(int site, int controller, int door, int? timeScheduleId)> timeSchedulesFromDb = new (int site, int controller, int door, int? timeScheduleId)[]{};
        
        if (timeSchedulesForAlg.Any())
        {
            foreach (var site in itemsGrouped)
            {
                timeSchedulesFromDb = timeSchedulesFromDb.Concat((await _context.Doors
                    .Where(x => x.TimeSchedule != null)
                    .Where(door =>
                        site.Value.Select(controllerGroup => new
                        {
                            Site = site.Site,
                            Controller = controllerGroup.Controller,
                            Items = controllerGroup.Items.ToDictionary(x => x.Door, x => x.TimeScheduleId)
                        })
                            .SelectMany(x => x.Items.Select(y => new DownloadItem(x.Site, x.Controller, y.Key))
                                .Select(item => new 
                                    { item.Site, item.Controller, DoorIds = item.Door & 0xFFFF, item.ElevatorIds}))
                            .Any(item => item.Site == door.DRARAVANSite && item.Controller == door.DNASSP &&
                                         ((int)item.DoorIds == door.DRARAVANIoPair %
                                             65535 || item.ElevatorIds == door.DRARAVANIoPair % 65535)))
                    .Select(x => new
                    {
                        site = x.DRARAVANSite, x.DNASSP, x.DRARAVANIoPair,
                        timeSchedule = _context.TimeSchedules.Where(job => job.Fk_TimeSchedule == x.TimeSchedule)
                            .Select(x => x.Id).First()
                    })
                    .ToArrayAsync()).Select(x =>(x.site, x.DNASSP, x.DRARAVANIoPair, (int?)x.timeSchedule)));

                var elevators = await _context.Elevators.Select(elevator => new
                {
                    Site = elevator.DRARAVANSite,
                    Controller = elevator.DNASSP,
                    ElevatorID = 0x020000 | elevator.ElevatorNumber,
                    elevator.FloorGroupId
                }).ToArrayAsync();
                
                timeSchedulesFromDb = timeSchedulesFromDb.Concat(site.Value
                    .Select(controllerGroup => new
                    {
                        site.Site,
                        Controller = controllerGroup.Controller,
                        Items = controllerGroup.Items.ToDictionary(x => x.Door, x => x.TimeScheduleId)
                    })
                    .SelectMany(x => x.Items.Select(y => (x.Site, x.Controller, y.Key)))
                    .Where(item => elevators.Any(x =>
                        x.Controller == item.Controller && x.Site == item.Site && x.ElevatorID == item.Key))
                    .Select(item => (item.Site, item.Controller, item.Key,
                        (int?)elevators.Where(x => x.Controller == item.Controller && x.Site == item.Site &&
                                                   x.ElevatorID == item.Key).Select(x => x.FloorGroupId).First())))
                    .ToArray();
            }
        
            var commonTimeSchedule = timeSchedulesFromDb.Distinct().ToList();
            var errorTimeSchedules = commonTimeSchedule
                .Where(y => timeSchedulesForAlg.All(x => x != y && x.Site == y.site))
                .Select(z => (z.site, z.controller, z.door, z.timeScheduleId))
                .Select(j => j.door);

            return commonTimeSchedule.Any(x => x.timeScheduleId is not 0 and not null)
                ? new[]
                  {
                    new ValidationFailure(ValidationFailure.WARNING_MESSAGE,
                     $"You will be updating the associated Floor Group or Time Schedule of item(s): {string.Join(", ",
                        timeSchedulesFromDb.Where(x => !errorTimeSchedules.Any()).Select(x => $"{x.site}.{x.controller}.{(x.door % 65536 == x.door % 65535 ?  "D"+x.door % 65535: "E"+x.door % 65535)}").Distinct())}.")
                  }
                : Array.Empty<ValidationFailure>();
        }
        else
        {
            return Array.Empty<ValidationFailure>();
        }
    }

    private async Task Download(Audit.IFlexAudit audit, IEnumerable<DownloadItem> downloads)
    {
        // Distinct relies on DownloadItem's equality, so repeated site, controller and door
        // combinations are queued once.
        foreach (var item in downloads.Distinct())
        {
            var auditText = audit.AddAuditDetail("Audit Text", 
                $"Access Level {item.Site}.{item.Controller}.AL{item.AccessLevelId} Edited and Downloaded by {audit.OperatorName}",
                AuditPropertyTypeCode.String);
            
            await _context.DRARAVANIssueCommands.AddAsync(new DRARAVANIssueCommand
            {
                DRARAVANStation = 0,
                DRARAVANSite = item.Site,
                Downloaded = false,
                DownloadOrder = 0,
                CommandID = 116,
                ObjectID = 0,
                DNASSP = item.Controller,
                DNASIO = item.AccessLevelId,
                Spare1 = -1,
                Parameters = string.Empty,
                RequestedBy = audit.OperatorName,
                AuditText = auditText,
                DateRequested = DateTime.Now
            });

            await _context.DRARAVANIssueCommands.AddAsync(new DRARAVANIssueCommand
            {
                DRARAVANStation = 0,
                DRARAVANSite = item.Site,
                Downloaded = false,
                DownloadOrder = 0,
                CommandID = 502,
                ObjectID = 0,
                DNASSP = item.Controller,
                DNASIO = item.AccessLevelId,
                Spare1 = -1,
                Parameters = string.Empty,
                RequestedBy = audit.OperatorName,
                AuditText = auditText,
                DateRequested = DateTime.Now
            });
        }
            
        await _context.SaveChangesAsync();
    }
    
    private async Task ProcessAccessLevelGroupChanges(int groupId, IEnumerable<DownloadItem> items)
    {
        // An empty list causes all of the group's rows to be downloaded. A non-empty list is
        // limited to controllers that have a command 53 on station 0.
        if (items.Any())
        {
            var sites = await _context.Commands
                .Where(command => command.CommandID == 53)
                .Where(command => command.DRARAVANStation == 0)
                .Select(command => new { command.DRARAVANSite, command.DNASSP })
                .ToArrayAsync();

            var downloads = items
                .Join(sites, item => item.Site, site => site.DRARAVANSite, (item, site) => new { item, site })
                .Where(group => group.item.Controller == group.site.DNASSP)
                .Select(group => group.item);

            // Nothing in the list reaches a known controller, so no audit entry is written and
            // nothing is queued.
            if (!downloads.Any())
                return;

            var activity = await _audit.LogHardwareConfigurationChanges("AccessLevelGroup", groupId,
                $"AL{groupId}", "Download Pending");
            
            await Download(_audit, downloads);
            await _context.LogHardwareConfigurationChanges("AccessLevelGroup", groupId, $"AL{groupId}",
                "Download Complete", sessionAudit: activity);
        }
        else
        {
            var activity = await _audit.LogHardwareConfigurationChanges("AccessLevelGroup", groupId,
                $"AL{groupId}", "Download Pending");

            var groupItems = await _context.AccessLevelGroupDoor
                .Where(group => group.AccessLevelGroupID == groupId)
                .Select(group => new { group.DRARAVANSite, group.DNASSP, group.DoorID })
                .Distinct()
                .ToArrayAsync();

            await Download(_audit, groupItems.Select(x => new DownloadItem(x.DRARAVANSite, x.DNASSP, x.DoorID)));
            await _context.LogHardwareConfigurationChanges("AccessLevelGroup", groupId, $"AL{groupId}",
                "Download Complete", sessionAudit: activity);
        }
    }

    private async Task<(bool, (int Site, int Controller)[])> ExemptFromDownloadOnDemand()
    {
        try
        {
            var hosts = await _context.Sites
                .Where(site => site.DRARAVANSite1 == 0)
                .SelectMany(site => _context.Hosts
                    .Where(host => host.Fk_DraravanSite == 0)
                    .Select(host => new { Site = host.Fk_DraravanSite, Controller = host.Fk_DraravanDevice }))
                .ToArrayAsync();

            return (true, hosts.Select(host => (host.Site, host.Controller)).ToArray());
        }
        catch (SqlException ex)
        {
            // SQL error 208 is an invalid object name. A missing table is treated as "no exempt
            // controllers", and the false flag reports it.
            if (ex.Number == 208)
                return (false, Array.Empty<(int, int)>());

            throw;
        }
    }

    private static SecurityLevel GetSecurityLevel(DraravanFusionModel dbContext, string type, Guid? uid, int agid)
    {
        var query = dbContext.AccessLevelGroupDoor
            .Where(x => x.AccessLevelGroupID == agid);

        query = type == Globals.ElevatorType
            ? query.Where(x => x.ElevatorKey == uid)
            : query.Where(x => x.DoorKey == uid);

        // Returns the default security level when the group has no matching row.
        return query.Select(x => x.SecurityLevel).FirstOrDefault();
    }
    /// <summary>
    /// Packs site, controller and item id into one int: site shifted left 25, controller left 17,
    /// id left 5. Example: site 1, controller 2, id 3 gives 33554432 | 262144 | 96 = 33816672. A
    /// site above 63 overflows into the sign bit, and the fields overlap if a controller exceeds
    /// 255 or an id exceeds 4095.
    /// </summary>
    private record PackedAccessLevel(int Site, int Controller, int Id)
    {
        public static implicit operator int(PackedAccessLevel value) =>
            (value.Site) << 25 | ((value.Controller) << 17 | ((value.Id) << 5));
    }

    private record MapItem(
        int Site,
        int Controller,
        int Door,
        Guid UniqueKey,
        Guid ParentKey,
        bool IsElevator,
        int TimeScheduleSet,
        int? TimeScheduleId,
        int? FloorGroupId,
        SecurityLevel SecurityLevel,
        string? Description
    )
    {
        public bool CanAssign { get; set; } = true;
        public string Address => IsElevator ? $"{Site}.{Controller}.E{Door}" : $"{Site}.{Controller}.D{Door}";
    }

    private partial record ItemsToDelete(
        int? SiteId,
        int? ControllerId,
        int? DoorId,
        Guid? DoorKey,
        string? DoorDescription,
        Guid? ParentKey,
        bool? IsElevator,
        SecurityLevel SecurityLevel
    )
    {
        public bool CanAssign { get; set; } = true;

        public string Type => IsElevator == true ? Globals.ElevatorType : Globals.DoorType;
    }
}
