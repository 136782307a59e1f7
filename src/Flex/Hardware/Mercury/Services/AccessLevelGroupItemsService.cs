/*
 * Lists and removes the doors and elevators that a group's access levels cover on Mercury
 * controllers, offers the doors and elevators that may still be added, and queues download
 * commands for the changed access levels. GetItems joins the group's links to access levels and
 * doors, then matches each row to a time schedule or floor group in memory. Delete feeds the keys
 * from GetItems into DeleteItems before it drops the links and access level descriptions. Access
 * level changes go through ProcessAccessLevelGroupChanges to Download, which queues commands and
 * saves them in one SaveChangesAsync call.
 */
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
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Flex.Hardware.DataObjects;
using Humanizer;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using DRARAVANFusion = Flex.Common.License.DRARAVANFusion;

namespace Flex.Hardware.Mercury.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFiltering _filtering;
    private readonly ISession _logger;
    private readonly Audit.IFlexAudit _audit;

    /// <summary>
    /// Stores the injected database context, operator rights, filtering, audit and logging session;
    /// the logger is requested with this class as its type argument and kept as the plain session
    /// type.
    /// </summary>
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

    /// <summary>
    /// The service reports its order as the same source system value that its queries use to select
    /// the group's links.
    /// </summary>
    public int Order => Globals.SourceSystem;
    
    public bool LicenseCheck(DRARAVANFusion license)
    {
        if (license is null)
            throw new ArgumentNullException(nameof(license));

        // Only a license entry named SubControllers that exists and reads as true enables this
        // service; a missing entry gives false, and a null license throws.
        var controllerSupport = license["SubControllers"];
        return controllerSupport is not null && controllerSupport.AsBool;
    }

    // CannotAssign, AddItems, EditItems and DeleteItems of this entity model are each in the file
    // of its name; the doors of the group's access levels (AccessLevelGroups, AccessLevels) are its items.

    /// <summary>
    /// The doors and elevators of the group's access level on each controller: a door with the time
    /// schedule of its controller's set, an elevator with its floor group.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(GetItems));

        // The inner joins drop any link whose AccessLevelID is null or has no access level. A door
        // matches only on the same Site, SSP and DoorID as the link, so each row is one door or
        // elevator of one access level.
        var items = await (
            from link in _context.AccessLevelGroups
            where link.GroupID == accessLevelGroup.GroupId && link.SrcSystem == Globals.SourceSystem
            join level in _context.AccessLevels on link.AccessLevelID equals (int?)level.AccessLevelID
            join door in _context.Doors on new { link.Site, link.SSP, level.DoorID } equals new { door.Site, door.SSP, door.DoorID }
            select new
            {
                door.Site, door.SSP, door.DoorID, door.Elevator, door.UniqueKey, door.Description,
                ParentKey = door.ControllerRecord.UniqueKey, door.ControllerRecord.QtyTimezones, level.TimeSchedule
            }).AsNoTracking().ToArrayAsync();

        // All time schedules and floor groups are read once, so the matching below runs in memory
        // rather than as one query per row.
        var timeSchedules = await _context.TimeSchedules.AsNoTracking()
            .Select(p => new { p.TimeScheduleSet, p.TimeSchedule1, p.UniqueKey, p.Description }).ToArrayAsync();
        var floorGroups = await _context.FloorGroups.AsNoTracking()
            .Select(p => new { p.Site, p.SSP, p.SSPFloorGroup, p.UniqueKey, p.Description }).ToArrayAsync();

        return items.Select(p =>
        {
            // Address takes the form Site.SSP then D or E and the door number; for example, Site
            // 1, SSP 2, door 5 gives "1.2.D5" for a door or "1.2.E5" for an elevator.
            var item = new MercuryAccessLevelGroupItem
            {
                Address = p.Elevator ? $"{p.Site}.{p.SSP}.E{p.DoorID}" : $"{p.Site}.{p.SSP}.D{p.DoorID}",
                Type = p.Elevator ? Globals.ElevatorType : Globals.DoorType,
                UniqueKey = p.UniqueKey,
                Description = p.Description,
                ParentKey = p.ParentKey
            };

            // An elevator keeps its floor group number in the TimeSchedule column.
            if (p.Elevator)
            {
                var floorGroup = floorGroups.FirstOrDefault(f => f.Site == p.Site && f.SSP == p.SSP && f.SSPFloorGroup == p.TimeSchedule);
                item.FloorGroupKey = floorGroup?.UniqueKey;
                item.FloorGroupDescription = floorGroup?.Description;
            }
            else
            {
                // A door's schedule must be in the set numbered by its controller's QtyTimezones
                // and carry the level's TimeSchedule number. When there is no match, the key and
                // description are left null.
                var timeSchedule = timeSchedules.FirstOrDefault(t => t.TimeScheduleSet == p.QtyTimezones && t.TimeSchedule1 == p.TimeSchedule);
                item.TimeScheduleKey = timeSchedule?.UniqueKey;
                item.TimeScheduleDescription = timeSchedule?.Description;
            }

            return (AccessLevelGroupItem)item;
        }).ToArray();
    }

    /// <summary>
    /// Every door and elevator, bar those of a TKE kiosk or a KONE DOP, with the time schedule set of
    /// its controller; CanAssign is cleared as CannotAssign clears it.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(AvailableItems));

        // A door is excluded when its PackedAddress is the DoorId of any TKE kiosk or KONE DOP
        // row.
        var items = await _context.Doors.AsNoTracking()
            .Where(d => _context.TKEKiosks.All(p => p.DoorId != d.PackedAddress) &&
                        _context.KoneDOPs.All(p => p.DoorId != d.PackedAddress))
            .Select(p => new AccessLevelGroupAvailableItem
            {
                Type = p.Elevator ? Globals.ElevatorType : Globals.DoorType,
                Address = p.Elevator ? $"{p.Site}.{p.SSP}.E{p.DoorID}" : $"{p.Site}.{p.SSP}.D{p.DoorID}",
                Description = p.Description,
                UniqueKey = p.UniqueKey,
                ParentKey = (Guid?)p.ControllerRecord.UniqueKey,
                ParentAddress = $"{p.Site}.{p.SSP}",
                ParentDescription = p.ControllerRecord.Description,
                TimeScheduleSetKey = (Guid?)p.ControllerRecord.TimeSchedulesSet.UniqueKey,
                SecurityLevel = (p.DistributionMask & 0xf) == 8
                    ? SecurityLevel.Visitor
                    : (p.DistributionMask & 0xf) == 4
                        ? SecurityLevel.Employee
                        : (p.DistributionMask & 0xf) == 2
                            ? SecurityLevel.Resident
                            : SecurityLevel.None,
                CanAssign = true
            })
            .ToArrayAsync();

        // The security level from the low four bits of DistributionMask is turned into an
        // AccessUser right, and an item is unassignable when the operator lacks that right. Only
        // 8, 4 and 2 map to a level, so a mask of 0x1C (low nibble 12) gives None.
        foreach (var p in items.Where(p => !_operatorRights[UserRights.AccessUser.ToSecurityLevel(null, p.SecurityLevel)].HasPermission()))
            p.CanAssign = false;

        var options = await _filtering.RetrieveOptionsAsync();
        // Because && binds tighter than ||, this runs when operator filtering is on, or when
        // tenants are both enabled and filtered.
        if (options.Operator || options.TenantsEnabled && options.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            // An item stays assignable only if some allowed entry has its own key or its
            // controller's key; with an empty allowed list, every item is cleared.
            foreach (var item in items.Where(i => allowed.All(p => p.UniqueKey != i.UniqueKey && p.UniqueKey != i.ParentKey)))
                item.CanAssign = false;
        }

        return items;
    }

    /// <summary>
    /// Removes every door and elevator of the group's access levels, as DeleteItems removes them, then
    /// the access levels themselves with their links to the group.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(Delete));

        // DeleteItems gets every key that GetItems returns for the group, and its result is what
        // Delete returns.
        var keys = (await GetItems(accessLevelGroup)).Select(p => p.UniqueKey).ToArray();
        var result = await DeleteItems(accessLevelGroup, keys);

        // The links are loaded with tracking so that Remove below can mark them. Each link's
        // descriptions are matched by Site, SSP and SSPAccessLevel.
        var links = await _context.AccessLevelGroups
            .Where(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem)
            .ToListAsync();
        foreach (var link in links)
        {
            _context.AccessLevelDescriptions.RemoveRange(_context.AccessLevelDescriptions
                .Where(p => p.Site == link.Site && p.SSP == link.SSP && p.SSPAccessLevel == link.SSPAccessLevel));
            _context.AccessLevelGroups.Remove(link);
        }

        // Saves only when something was marked, so a group without links causes no extra save.
        if (_context.HasChanges())
            await _context.SaveChangesAsync();

        return result;
    }

    /// <summary>
    /// An item fails when it names a time schedule that is not of its door's controller set.
    /// </summary>
    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        // Only non-elevator doors are loaded. An item that has no time schedule key, or whose key
        // is an elevator or an unknown door, falls out at the join and never fails.
        var keys = items.Select(p => p.UniqueKey).ToArray();
        var doors = await _context.Doors.AsNoTracking()
            .Where(d => keys.Contains(d.UniqueKey) && !d.Elevator)
            .Select(d => new { d.UniqueKey, d.Description, d.ControllerRecord.QtyTimezones })
            .ToArrayAsync();
        var timeSchedules = await _context.TimeSchedules.AsNoTracking()
            .Select(p => new { p.UniqueKey, p.TimeScheduleSet }).ToArrayAsync();

        // A failure is produced when no time schedule has the given key within the door
        // controller's set (its QtyTimezones), and the failure names the door's description.
        return items.Where(p => p.TimeScheduleKey.HasValue)
            .Join(doors, p => p.UniqueKey, d => d.UniqueKey, (p, d) => (p.TimeScheduleKey, d.Description, d.QtyTimezones))
            .Where(p => !timeSchedules.Any(t => t.UniqueKey == p.TimeScheduleKey && t.TimeScheduleSet == p.QtyTimezones))
            .Select(p => new ValidationFailure("Item", $"Time schedule for [{p.Description}] is not available"))
            .ToArray();
    }

    private async Task Download(Audit.IFlexAudit audit, IEnumerable<DownloadItem> downloads)
    {
        // Distinct uses the DownloadItem type's equality to drop repeats. Each remaining access
        // level gets two queued commands, one AccessLevel and one ElevatorAccessLevel, which share
        // a single audit detail.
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
                CommandID = (int)Flex.API.Enumerations.CommandCode.AccessLevel,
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
                CommandID = (int)Flex.API.Enumerations.CommandCode.ElevatorAccessLevel,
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
            
        // Both commands for every item are added to the context first and saved together here, so
        // nothing is stored until the loop has finished.
        await _context.SaveChangesAsync();
    }
    
    private async Task ProcessAccessLevelGroupChanges(int groupId, IEnumerable<DownloadItem> items)
    {
        // An empty list causes all of the group's access levels to be downloaded.
        if (!items.Any())
        {
            // The download list is rebuilt from all of the group's links for this source system,
            // one entry per link with its Site, SSP and SSPAccessLevel.
            items = await _context.AccessLevelGroups
                .Where(p => p.GroupID == groupId && p.SrcSystem == Globals.SourceSystem)
                .Select(p => new DownloadItem(p.Site, p.SSP, p.SSPAccessLevel, p.SrcSystem))
                .ToArrayAsync();
        }

        await Download(_audit, items);
    }

    private record PackedAccessLevel(int Site, int Controller, int Id)
    {
        /// <summary>
        /// Site starts at bit 25, Controller at bit 17 and Id at bit 5. For example, (1, 2, 3)
        /// gives 33554432 + 262144 + 96 = 33816672. The fields stay apart only while Id &lt; 4096
        /// and Controller &lt; 256.
        /// </summary>
        public static implicit operator int(PackedAccessLevel value) =>
            (value.Site) << 25 | ((value.Controller) << 17 | ((value.Id) << 5));
    }

    /// <summary>
    /// A requested door or elevator joined with its controller, its time schedule and its floor group.
    /// ExtendedTimeSchedules is 0 for a controller of up to 8 time schedule sets, else 1.
    /// </summary>
    private record MapItem(
        int Site,
        int Controller,
        int Door,
        bool IsElevator,
        Guid UniqueKey,
        Guid ParentKey,
        string? Description,
        int ExtendedTimeSchedules,
        int TimeScheduleSet,
        int? TimeScheduleId,
        Guid TimeScheduleKey,
        Guid FloorGroupKey,
        int? FloorGroupId
    )
    {
        /// <summary>
        /// The parameterless constructor sets every positional value to its default, so a MapItem
        /// can be filled through an object initializer.
        /// </summary>
        public MapItem() : this(default, default, default, default, default, default, default, default, default, default, default, default, default)
        {
        }

        public SecurityLevel SecurityLevel { get; init; }
        /// <summary>
        /// CanAssign starts as true and is settable so that rights and filtering checks can clear
        /// it after construction.
        /// </summary>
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
        /// <summary>
        /// As in MapItem, CanAssign starts as true so that later checks only need to clear it.
        /// </summary>
        public bool CanAssign { get; set; } = true;

        /// <summary>
        /// A null or false IsElevator both give the door type.
        /// </summary>
        public string Type => IsElevator == true ? Globals.ElevatorType : Globals.DoorType;
    }
}
