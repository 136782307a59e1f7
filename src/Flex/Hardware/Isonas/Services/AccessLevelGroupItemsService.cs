/*
 * Maintains which Isonas door controllers belong to an access level group, and under which time
 * schedule, by editing IsonasLevelsDoors rows through the Entity Framework context and then
 * queueing an MQTT message tagged with the audit correlation id. AddItems, EditItems, Delete and
 * DeleteItems follow the same order. They load the matching controllers and mark each one
 * unassignable when the operator lacks the right for its security level or the filtering service
 * excludes it. They then check the group's own security level, which throws if it fails. Next they
 * find the group link row by GroupID and source system, and follow its SSPAccessLevel to the
 * IsonasLevel row. Only after that do they change the door rows, save, and queue the message.
 * AvailableItems, CannotAssign, GetItems and ValidateTimeSchedules run similar lookups and
 * permission marking but write nothing.
 */
using System.Text.Json;
using AutoMapper;
using FluentValidation;
using Flex.API;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.Isonas.Commands;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using Flex.Mqtt;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Flex.Audit;
using Flex.Common.Validation;
using Flex.Common.License;
using static Flex.Hardware.Extensions.AccessLevelGroupDoorExtension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Flex.Common.Extensions;
using DraravanFusionArea = Flex.Audit.AuditArea;
using FlexAuditAction = Flex.Audit.AuditAction;
using Z.EntityFramework.Plus;

namespace Flex.Hardware.Isonas.Services;

public class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    /// <summary>
    /// SmartInspect session for method tracking and debug output; the constructor receives the
    /// generic session typed to this class and keeps it as the plain interface.
    /// </summary>
    private readonly ISession _logger;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFiltering _filtering;
    /// <summary>
    /// Single EF context used by every method, so rows tracked or added in one step are what the
    /// later HasChanges and SaveChangesAsync calls act on.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IFlexAudit _audit;
    /// <summary>
    /// Managed MQTT client; EnqueueAsync hands the message to the client's outgoing queue rather
    /// than waiting for delivery to the broker.
    /// </summary>
    private readonly IManagedMqttClient _client;

    /// <summary>
    /// The tuple deconstruction assigns all six injected dependencies to their fields in one
    /// statement.
    /// </summary>
    public AccessLevelGroupItemsService(ISession<AccessLevelGroupItemsService> logger, DraravanFusionModel context, IOperatorRightsStore operatorRights,
        IFiltering filtering, IFlexAudit audit, IManagedMqttClient client)
    {
        (_logger, _context, _operatorRights, _filtering, _audit, _client) = (logger, context, operatorRights, filtering, audit, client);
    }

    /// <summary>
    /// Reports the same source system value that scopes the AccessLevelGroups lookups below.
    /// </summary>
    public int Order => Globals.SourceSystem;

    /// <summary>
    /// Throws when no license object is given. Otherwise the result is true only when the
    /// "DoorsIsonas" entry comes back as a non-null Feature whose AsBool is true; a null entry
    /// gives false.
    /// </summary>
    public bool LicenseCheck(DRARAVANFusion license)
    {
        if (license == null) throw new ArgumentNullException(nameof(license));
        var item = (Feature)license["DoorsIsonas"];
        return item != null && item.AsBool;
    }

    /// <summary>
    /// Links the requested doors to the group's Isonas level, creating the group link and level
    /// rows on first use. Doors already in the level, and doors the operator may not assign, are
    /// skipped. Only the newly linked doors are returned and sent in an AddAccessLevel message.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force)
    {
        using var multiLogger = _logger.TrackMethod();
        // we need to build our audit log!
        var audit = _audit.CreateChild();
        audit.Area = DraravanFusionArea.Doors;
        audit.Action = FlexAuditAction.Add;

        // We need to  work out if we are assigning either time schedules or doors to the access level
        var supportedItems = items.ToArray();

        var doorKeys = supportedItems.Select(p => p.UniqueKey).ToArray();
        // Only controllers whose UniqueKey is among the requested keys are loaded; the local key
        // array is sent to the database as a set filter.
        var results = await _context.IsonasControllers
            .AsNoTracking()
            .Select(p => new
            {
                p.Site,
                p.ID,
                p.SecLevel,
                p.TimeScheduleSet,
                p.UniqueKey,
                p.Name
            }).Where(p => doorKeys.Contains(p.UniqueKey)).ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", results);

        // With no matching controllers the method returns before the group security check and
        // before any link or level row is created.
        if (!results.Any())
            return Array.Empty<AccessLevelGroupItem>();

        // now we need to get the timeschedule information

        var timeSchedules = (await _context.TimeSchedules.AsNoTracking()
            .Select(p => new
            {
                p.TimeScheduleSet,
                p.TimeSchedule1,
                p.UniqueKey,
                p.Description
            })
            .FromCacheAsync(new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)),
                new[] { "AccessLevelGroupItemsServiceTimeSchedules" })).ToArray();

        // Keyed by (set number, schedule number). ToDictionary throws if two schedules share the
        // same pair, and the indexer further down throws if a pair is missing.
        var dict = timeSchedules.ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1));

        // The inner Join drops requested keys that matched no controller. The GroupJoin with
        // DefaultIfEmpty keeps items whose TimeScheduleKey is null or unknown, giving them a null
        // TimeScheduleId. The schedule number comes from the matched schedule, but the set comes
        // from the controller. DistinctBy keeps the first entry for each door key. Example: a
        // request for door A with key K, where K is schedule 3, maps to (site, controller, A,
        // controller's set, 3, level, name).
        MapItem[] mapping = supportedItems.Join(results, i => i.UniqueKey, d => d.UniqueKey, (i, d) => new
                {
                    i,
                    d
                })
            .GroupJoin(timeSchedules, d => d.i.TimeScheduleKey, t => new Guid?(t.UniqueKey), (d, tOuter) => new
            {
                d,
                tOuter
            }).SelectMany(d => d.tOuter.DefaultIfEmpty(), (d, t) => new MapItem(d.d.d?.Site ?? 0, d.d.d?.ID ?? 0,
                d.d.d?.UniqueKey ?? Guid.Empty, d.d.d?.TimeScheduleSet ?? 0, t?.TimeSchedule1, (SecurityLevel)(d.d.d?.SecLevel ?? 0), d.d.d?.Name))
            .DistinctBy(p => p.UniqueKey).ToArray();

        // Filter out the items that the oepratior is not able to assign
        foreach (var item in mapping)
        {
            // The door's own security level is turned into a right under AdminSysAdmin. A missing
            // permission only flags the item, so it stays in the array and is logged when the loop
            // below reaches it.
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (_operatorRights[securityLevel].HasPermission())
                continue;
            item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        // && binds tighter than ||, so filtering applies when operator filtering is on, or when
        // tenants are both enabled and filtered.
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            // An item stays assignable only if its key appears in the allowed list; otherwise it
            // is flagged like a rights failure.
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in mapping)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
        }

        // The group's rights mask supplies both the group security level checked next and the
        // DefaultTimeSchedule used for doors sent without a schedule.
        var accessLevelGroupRightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        // This check is on the group itself under BiometricsUnitsLevel5. Failing it throws before
        // any row is added, even if every individual door passed.
        var units = UserRights.BiometricsUnitsLevel5.ToSecurityLevel(accessLevelGroupRightsMask.Security);
        // Get out early if there is nothing we can do
        if (!_operatorRights[units].HasPermission())
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{units}]");

        // Read without tracking; a freshly created link below is the only link instance the
        // context tracks.
        var link = await _context.AccessLevelGroups.AsNoTracking().FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        // For a new link, SSPAccessLevel takes the lowest number in Globals.AccessLevelRange not
        // yet used as an IsonasLevel ID. Example: with levels 1, 2 and 4 present, it picks 3. Min
        // throws if every number in the range is taken.
        if (link == null)
        {
            // if the group does not exist we need to create that record
            link = new AccessLevelGroup
            {
                AccessLevelID = (int?)0,
                GroupID = accessLevelGroup.GroupId,
                Site = 0,
                SSP = 0,
                SSPAccessLevel = Globals.AccessLevelRange.Except(await _context.IsonasLevels.Select(p => p.ID).ToArrayAsync()).Min(),
                SrcSystem = Globals.SourceSystem,
                UniqueKey = Guid.NewGuid()
            };
            // Only staged here; it is written by the save that follows level creation or by the
            // final save.
            await _context.AccessLevelGroups.AddAsync(link);
        }

        // The level ID equals the link's SSPAccessLevel, so a link created just above normally
        // finds no level and falls into the creation branch.
        var level = await _context.IsonasLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
        if (level == null)
        {
            // The new level takes the group's description and the default date for both validity
            // bounds.
            level = new IsonasLevel
            {
                ID = link.SSPAccessLevel,
                Description = accessLevelGroup.Description,
                ValidFrom = Flex.Common.Globals.DefaultDateTime,
                ValidTo = Flex.Common.Globals.DefaultDateTime
            };
            // The save directly after this writes the new level and any just-added link before
            // door rows referencing level.UniqueKey are staged.
            await _context.IsonasLevels.AddAsync(level);
            // now we need to save our newly created access level
            await _context.SaveChangesAsync();
        }

        // Get out access level doors
        var accessLevels = await _context.IsonasLevelsDoors.Where(p =>
            p.LevelKey == level.UniqueKey).Select(p => p.DoorId).ToListAsync();

        // Now we can start mapping the items to the door
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();
        // accessLevels holds controller IDs already in this level; those doors are neither
        // re-added, returned nor downloaded again.
        foreach (var item in mapping.Where(p => !accessLevels.Contains(p.Controller)))
        {
            // Unassignable doors are logged with the operator's name and left out of the result
            // and the message.
            if (!item.CanAssign)
            {
                _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                continue;
            }

            // check to see if this is a time schedule or just null which would be default
            var timeScheduleId = item.TimeScheduleId ?? accessLevelGroupRightsMask.DefaultTimeSchedule; // always ensure there is a default time schedule
            // A null TimeScheduleId falls back to the group default. Example: a controller in set
            // 2 sent without a schedule, with default 1, looks up (2, 1), and throws
            // KeyNotFoundException if that schedule does not exist.
            var timeSchedule = dict[(item.TimeScheduleSet, timeScheduleId)];
            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
            downloads.Add(item.UniqueKey);
            result.Add(new AccessLevelGroupItem
            {
                Address = item.Address,
                Type = Globals.DoorType,
                UniqueKey = item.UniqueKey,
                Description = item.Description,
                TimeScheduleDescription = timeSchedule.Description,
                TimeScheduleKey = timeSchedule.UniqueKey
            });
            // DoorSite is fixed at 1, and TimeZoneId stores the schedule number, not its key.
            await _context.IsonasLevelsDoors.AddAsync(new IsonasLevelsDoor
            {
                LevelKey = level.UniqueKey,
                DoorSite = 1,
                DoorId = item.Controller,
                TimeZoneId = timeScheduleId
            });
        }

        // If every door was skipped, nothing is pending, so no save or message happens and an
        // empty list is returned.
        if (_context.HasChanges())
        {
            await _context.SaveChangesAsync();
            // The message carries the level's UniqueKey and only the door keys linked in this
            // call.
            await DownloadAddAccessLevel(audit, level.UniqueKey, downloads);
            return result;
        }

        return Array.Empty<AccessLevelGroupItem>();
    }

    /// <summary>
    /// Lists every Isonas controller, left-joined to its time schedule set so TimeScheduleSetKey is
    /// null when the set has no matching row; every item starts assignable.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
    {
        var items = await _context.IsonasControllers
            .GroupJoin(_context.TimeScheduleSets, ic => ic.TimeScheduleSet, t => t.TimeScheduleSet1, (ic, T) => new { ic, T })
            .SelectMany(h => h.T.DefaultIfEmpty(),
                (h, t) => new AccessLevelGroupAvailableItem
                {
                    Type = Globals.DoorType,
                    Address = $"{h.ic.Site}.IS.D{h.ic.ID}",
                    Description = h.ic.Name,
                    UniqueKey = h.ic.UniqueKey,
                    TimeScheduleSetKey = t == null ? (Guid?)null : t.UniqueKey,
                    CanAssign = true,
                    SecurityLevel = (SecurityLevel)h.ic.SecLevel
                }).ToListAsync();

        // The CanAssign == true filter passes every item here, because all start as true.
        foreach (var item in items.Where(p => p.CanAssign == true))
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (_operatorRights[securityLevel].HasPermission())
                continue;
            item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in items)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
        }

        return items;
    }

    /// <summary>
    /// Returns the given controllers that fail the rights or filtering check; keys that match no
    /// controller are simply absent from the result.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        using var multiLogger = _logger.TrackMethod();
        var doorKeys = items.ToArray();
        var result = await _context.IsonasControllers
            .Where(p => doorKeys.Contains(p.UniqueKey))
            .Select(p => new AccessLevelGroupItem
            {
                Type = Globals.DoorType,
                Address = $"{p.Site}.IS.D{p.ID}",
                Description = p.Description,
                UniqueKey = p.UniqueKey,
                SecurityLevel = (SecurityLevel)p.SecLevel,
                CanAssign = true
            }).ToArrayAsync();

        foreach (var item in result.Where(p => p.CanAssign == true))
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (!_operatorRights[securityLevel].HasPermission())
                item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in result)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
        }

        // != true returns both false and null flags, though every item here starts as true.
        return result.Where(p => p.CanAssign != true);
    }

    /// <summary>
    /// Removes every door currently listed on the group from its Isonas level and sends one
    /// RemoveAccessLevel message for the doors actually removed. A missing link or level returns an
    /// empty list rather than throwing.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        using var multiLogger = _logger.TrackMethod();
        var audit = _audit.CreateChild();
        audit.Area = DraravanFusionArea.Doors;
        audit.Action = FlexAuditAction.Delete;

        // Door keys come from the group's own assigned items, not from the caller.
        var items = accessLevelGroup.ToAssignedItemLists().Doors;
        var supportedItems = await _context.IsonasControllers
            .Select(p => new
            {
                p.Site,
                p.ID,
                p.UniqueKey,
                p.Name,
                p.SecLevel
            })
            .Where(p => items.Contains(p.UniqueKey))
            .Select(p => new ItemsToDelete(p.Site, p.ID, p.UniqueKey, p.Name, (SecurityLevel)p.SecLevel))
            .ToArrayAsync();

        // The matched items are logged at warning level here, while the other methods use debug.
        _logger.LogEnumerable(Level.Warning, "Supported Items", supportedItems);

        foreach (var item in supportedItems)
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (_operatorRights[securityLevel].HasPermission())
                continue;
            item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in supportedItems)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
        }

        var accessLevelGroupRightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var units = UserRights.BiometricsUnitsLevel5.ToSecurityLevel(accessLevelGroupRightsMask.Security);
        // Get out early if there is nothing we can do
        if (!_operatorRights[units].HasPermission())
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{units}]");

        // Tracked query, unlike the AsNoTracking lookup in AddItems.
        var link = await _context.AccessLevelGroups
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        if (link == null)
        {
            _logger.LogDebug($"AccessLevelGroup link does not exist for Isonas access level. [SiteId: {accessLevelGroup.GroupId}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        var level = await _context.IsonasLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
        if (level == null)
        {
            _logger.LogDebug($"IsonasLevel link does not exist for. [Id: {link.SSPAccessLevel}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        // All door rows of the level are loaded once and matched in memory by controller ID inside
        // the loop.
        var accessLevels = await _context.IsonasLevelsDoors.Where(p =>
                p.LevelKey == level.UniqueKey)
            .ToListAsync();

        // Now we can start mapping the items to the door
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();
        foreach (var item in supportedItems)
        {
            if (!item.UniqueKey.HasValue)
                continue;
            if (!item.CanAssign)
            {
                _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.UniqueKey}]");
                continue;
            }
            // The row is matched on DoorId, the controller ID, not the door's UniqueKey.
            var record = accessLevels.FirstOrDefault(p => p.DoorId == item.DoorId);
            if (record == null)
            {
                _logger.LogDebug($"Access level has already been removed or didn't exist for [DoorId: {item.DoorId}] [AccessLevelId: {link.AccessLevelID}]");
                continue;
            }

            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey.Value);
            downloads.Add(item.UniqueKey.Value);
            _context.IsonasLevelsDoors.Remove(record);
            result.Add(new AccessLevelGroupItem
            {
                Address = item.Address,
                Description = item.Description,
                Type = Globals.DoorType,
                UniqueKey = item.UniqueKey.Value
            });
            // Each removal is saved on its own. If a later save or the message fails, earlier
            // removals stay committed and no message goes out for them.
            await _context.SaveChangesAsync();
        }

        // The message is skipped when nothing was removed, so a group with no linked doors sends
        // nothing.
        if (downloads.Any())
            await DownloadRemoveAccessLevel(audit, level.UniqueKey, downloads);

        return result;
    }


    /// <summary>
    /// Same flow as Delete, but the doors to remove come from the caller's keys, and Description is
    /// taken from the controller's Description column rather than Name.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items)
    {
        using var multiLogger = _logger.TrackMethod();
        var audit = _audit.CreateChild();
        audit.Area = DraravanFusionArea.Doors;
        audit.Action = FlexAuditAction.Delete;


        var supportedItems = await _context.IsonasControllers
            .Where(p => items.Contains(p.UniqueKey))
            .Select(p => new ItemsToDelete(p.Site, p.ID, p.UniqueKey, p.Description, (SecurityLevel)p.SecLevel))
            .ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);

        foreach (var item in supportedItems)
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (_operatorRights[securityLevel].HasPermission())
                continue;
            item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in supportedItems)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
        }

        var accessLevelGroupRightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var units = UserRights.BiometricsUnitsLevel5.ToSecurityLevel(accessLevelGroupRightsMask.Security);
        // Get out early if there is nothing we can do
        if (!_operatorRights[units].HasPermission())
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{units}]");

        var link = await _context.AccessLevelGroups
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        if (link == null)
        {
            _logger.LogDebug($"AccessLevelGroup link does not exist for Isonas access level. [SiteId: {accessLevelGroup.GroupId}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        var level = await _context.IsonasLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
        if (level == null)
        {
            _logger.LogDebug($"IsonasLevel link does not exist for. [Id: {link.SSPAccessLevel}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        var accessLevels = await _context.IsonasLevelsDoors.Where(p =>
                p.LevelKey == level.UniqueKey)
            .ToListAsync();

        // Now we can start mapping the items to the door
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();
        foreach (var item in supportedItems)
        {
            if (!item.UniqueKey.HasValue)
                continue;
            if (!item.CanAssign)
            {
                _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.UniqueKey}]");
                continue;
            }
            var record = accessLevels.FirstOrDefault(p => p.DoorId == item.DoorId);
            if (record == null)
            {
                _logger.LogDebug($"Access level has already been removed or didn't exist for [DoorId: {item.DoorId}] [AccessLevelId: {link.AccessLevelID}]");
                continue;
            }

            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey.Value);
            downloads.Add(item.UniqueKey.Value);
            _context.IsonasLevelsDoors.Remove(record);
            result.Add(new AccessLevelGroupItem
            {
                Address = item.Address,
                Description = item.Description,
                Type = Globals.DoorType,
                UniqueKey = item.UniqueKey.Value
            });
            await _context.SaveChangesAsync();
        }

        if (downloads.Any())
            await DownloadRemoveAccessLevel(audit, level.UniqueKey, downloads);

        return result;
    }

    /// <summary>
    /// Projection of a controller for removal. The fields are nullable, so the loops skip rows
    /// without a UniqueKey; CanAssign starts true and is cleared by the rights and filtering
    /// checks.
    /// </summary>
    public record ItemsToDelete(int? SiteId, int? DoorId, Guid? UniqueKey, string Description, SecurityLevel SecurityLevel)
    {
        public bool CanAssign { get; set; } = true;

        /// <summary>
        /// Example: site 3, door 12 gives "3.IS.D12"; a null site or door interpolates as an empty
        /// string.
        /// </summary>
        public string Address => $"{SiteId}.IS.D{DoorId}";

    }

    /// <summary>
    /// Changes the time schedule of doors already in the group's level. The link and level must
    /// exist, or it throws. Doors not yet in the level are skipped, and a DownloadAccessLevel
    /// message is sent only when at least one schedule number actually changed.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> EditItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
    {
        using var multiLogger = _logger.TrackMethod();
        // we need to build our audit log!
        var audit = _audit.CreateChild();
        audit.Area = DraravanFusionArea.Doors;
        audit.Action = FlexAuditAction.Edit;

        // We need to  work out if we are assigning either time schedules or doors to the access level
        var supportedItems = items.ToArray();

        var doorKeys = supportedItems.Select(p => p.UniqueKey).ToArray();
        var results = await _context.IsonasControllers
            .AsNoTracking()
            .Select(p => new
            {
                p.Site,
                p.ID,
                p.SecLevel,
                p.TimeScheduleSet,
                p.UniqueKey,
                p.Name
            }).Where(p => doorKeys.Contains(p.UniqueKey)).ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", results);

        if (!results.Any())
            return Array.Empty<AccessLevelGroupItem>();

        // now we need to get the timeschedule information
        var timeSchedules = (await _context.TimeSchedules.AsNoTracking()
            .Select(p => new
            {
                p.TimeScheduleSet,
                p.TimeSchedule1,
                p.UniqueKey,
                p.Description
            })
            .FromCacheAsync(new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)),
                new[] { "AccessLevelGroupItemsServiceTimeSchedules" })).ToArray();

        var dict = timeSchedules.ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1));

        // Same join as AddItems; the fallback set of 1 here differs from AddItems' 0 but is only
        // reached if the joined controller were null.
        MapItem[] mapping = supportedItems.Join(results, i => i.UniqueKey, d => d.UniqueKey, (i, d) => new
                {
                    i,
                    d
                })
            .GroupJoin(timeSchedules, d => d.i.TimeScheduleKey, t => new Guid?(t.UniqueKey), (d, tOuter) => new
            {
                d,
                tOuter
            }).SelectMany(d => d.tOuter.DefaultIfEmpty(), (d, t) => new MapItem(d.d.d?.Site ?? 0, d.d.d?.ID ?? 0,
                d.d.d?.UniqueKey ?? Guid.Empty, d.d.d?.TimeScheduleSet ?? 1, t?.TimeSchedule1, (SecurityLevel)(d.d.d?.SecLevel ?? 0), d.d.d?.Name))
            .DistinctBy(p => p.UniqueKey).ToArray();

        // Filter out the items that the oepratior is not able to assign
        foreach (var item in mapping)
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (_operatorRights[securityLevel].HasPermission())
                continue;
            item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            foreach (var item in mapping)
                if (allowed.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
        }

        var accessLevelGroupRightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var units = UserRights.BiometricsUnitsLevel5.ToSecurityLevel(accessLevelGroupRightsMask.Security);
        // Get out early if there is nothing we can do
        if (!_operatorRights[units].HasPermission())
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{units}]");

        var link = await _context.AccessLevelGroups.AsNoTracking()
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        if (link == null)
        {
            throw new Exception($"Unable to locate access level group record [{accessLevelGroup.UniqueKey}]. Record must already exist.");
        }

        var level = await _context.IsonasLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
        if (level == null)
        {
            throw new Exception($"Unable to locate access level record [{link.SSPAccessLevel}]. Record must already exist.");
        }

        // Loads only this level's rows for the mapped controller IDs, so a door outside the level
        // finds no record.
        var accessLevels = await _context.IsonasLevelsDoors.Where(p =>
                mapping.Select(m => m.Controller).Contains(p.DoorId) && p.LevelKey == level.UniqueKey)
            .ToListAsync();

        // Now we can start mapping the items to the door
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();
        foreach (var item in mapping)
        {
            if (!item.CanAssign)
            {
                _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                continue;
            }
            // A door that is not linked yet is logged and left out; EditItems never adds rows.
            var record = accessLevels.FirstOrDefault(p => p.DoorId == item.Controller);
            if (record == null)
            {
                _logger.LogVerbose($"Unable to locate AxisLevelDoor record for {Globals.DoorType} [{item.UniqueKey}]");
                continue;
            }

            // check to see if this is a time schedule or just null which would be default
            var timeScheduleId = item.TimeScheduleId ?? accessLevelGroupRightsMask.DefaultTimeSchedule; // always ensure there is a default time schedule
            // Same fallback and lookup as in AddItems; a missing (set, schedule) pair throws.
            var timeSchedule = dict[(item.TimeScheduleSet, timeScheduleId)];
            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
            downloads.Add(item.UniqueKey);
            result.Add(new AccessLevelGroupItem
            {
                Address = item.Address,
                Type = Globals.DoorType,
                UniqueKey = item.UniqueKey,
                Description = item.Description,
                TimeScheduleDescription = timeSchedule.Description,
                TimeScheduleKey = timeSchedule.UniqueKey
            });

            // The row is touched only when the schedule number differs, so resending the current
            // schedules leaves the context unchanged.
            if (record.TimeZoneId != timeScheduleId)
            {
                record.TimeZoneId = timeScheduleId;
            }
        }

        // When at least one row changed, the result and the message include every assignable
        // linked door, including ones whose schedule was already correct. When none changed, an
        // empty list is returned and no message is sent.
        if (_context.HasChanges())
        {
            await _context.SaveChangesAsync();
            if (downloads.Any())
                await DownloadAccessLevel(audit, level.UniqueKey, downloads);
            return result;
        }

        return Array.Empty<AccessLevelGroupItem>();
    }

    /// <summary>
    /// Returns every Isonas controller, not only the group's doors. CanAssign starts as null, and
    /// only doors assigned to the group are set to false when the operator lacks the right for
    /// their level.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        // Find the items which are supported
        var items = await _context.IsonasControllers.AsNoTracking().Select(p => new AccessLevelGroupItem
        {
            Address = $"{p.Site}.IS.D{p.ID}",
            Type = Globals.DoorType,
            UniqueKey = p.UniqueKey,
            SecurityLevel = (SecurityLevel)p.SecLevel,
            CanAssign = null,
            TimeScheduleKey = p.TimeScheduleSet == 0 ? (Guid?)null : _context.TimeScheduleSets.AsNoTracking().Where(t => t.TimeScheduleSet1 == p.TimeScheduleSet).Select(t => t.UniqueKey).Single(),
            TimeScheduleDescription = _context.TimeScheduleSets.AsNoTracking().Where(t => t.TimeScheduleSet1 == p.TimeScheduleSet).Select(t => t.SetDescription).Single(),
            Description = p.Name
        }).ToListAsync();

        var accessLevelGroupItems = accessLevelGroup.ToAssignedItemLists();
        // The join limits the rights check to controllers whose key is in the group's door list.
        foreach (var item in items.Join(accessLevelGroupItems.Doors, i => i.UniqueKey, j => j, (i, j) => i))
        {
            var securityLevel = UserRights.AdminSysAdmin.ToSecurityLevel(item.SecurityLevel);
            if (!_operatorRights[securityLevel].HasPermission())
                item.CanAssign = false;
        }

        // Filter out the items that the operator is not able to assign
        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        if (filteringOptions.Operator || filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering)
        {
            var allowed = await _filtering.AllowedItemsAsync();
            // Only items still flagged true are checked against the filter, with ParentKey
            // accepted as well.
            foreach (var item in items.Where(p => p.CanAssign == true))
                if (allowed.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
        }

        return items;
    }

    /// <summary>
    /// Reports a failure for each requested item that names a time schedule key, belongs to a known
    /// controller, and whose key is not among the schedules of that controller's set. Items without
    /// a key, or for unknown doors, pass.
    /// </summary>
    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        using var multiLogger = _logger.TrackMethod();
        // Left join, so a controller whose set has no schedules still appears once with a null
        // TimeScheduleKey and never matches a requested key.
        var supportedItems = await _context.IsonasControllers
            .GroupJoin(_context.TimeSchedules, d => d.TimeScheduleSet, t => t.TimeScheduleSet, (d, T) => new { d, T })
            .SelectMany(h => h.T.DefaultIfEmpty(),
                (h, t) => new
                {
                    DoorKey = (Guid?)h.d.UniqueKey,
                    Site = (int?)h.d.Site,
                    ID = (int?)h.d.ID,
                    TimeScheduleSet = (int?)h.d.TimeScheduleSet,
                    TimeScheduleKey = t == null ? (Guid?)null : t.UniqueKey
                })
            .ToArrayAsync();

        // Groups the joined rows by door key, so each door's entry lists every schedule of its
        // set.
        var map = supportedItems.ToLookup(p => p.DoorKey);

        // The filter runs lazily over the caller's items each time the result is enumerated; only
        // the controller query has already run. Example: door A in set 2 with schedules K1 and K2,
        // requested with K3, yields "Time schedule for [A's description] is not available".
        return items.Where(p => p.TimeScheduleKey.HasValue
                                && supportedItems.Any(s => s.DoorKey == p.UniqueKey) &&
                                map[p.UniqueKey].All(s => s.TimeScheduleKey != p.TimeScheduleKey))
            .Select(p => new ValidationFailure("Item", $"Time schedule for [{p.Description}] is not available"));
    }

    /// <summary>
    /// Queues an AddAccessLevel message on the "isonas-system" queue with the level key, the door
    /// keys and the audit correlation id, then saves the audit.
    /// </summary>
    private async Task DownloadAddAccessLevel(IFlexAudit audit, int accessLevelId, IEnumerable<Guid> downloads)
    {
        using var multiLogger = _logger.TrackMethod();
        _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new AddAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads.ToArray(),
                UniqueKey = accessLevelId
            };
            // enqueue our mqtt message
            await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
            // The audit is saved only after the message is queued; if queueing throws, the
            // caller's database changes remain saved but no audit entry is written.
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            // The exception is logged and rethrown, so the calling add, edit or delete method also
            // fails.
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Same as DownloadAddAccessLevel, but sends DownloadAccessLevel; EditItems uses it to resend
    /// doors after a schedule change.
    /// </summary>
    private async Task DownloadAccessLevel(IFlexAudit audit, int accessLevelId, IEnumerable<Guid> downloads)
    {
        using var multiLogger = _logger.TrackMethod();
        _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new DownloadAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads.ToArray(),
                UniqueKey = accessLevelId
            };
            // enqueue our mqtt message
            await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Sends RemoveAccessLevel; with the default null downloads, DoorReferences is sent as null
    /// rather than as an empty array.
    /// </summary>
    private async Task DownloadRemoveAccessLevel(IFlexAudit audit, int accessLevelId, IEnumerable<Guid> downloads = null)
    {
        using var multiLogger = _logger.TrackMethod();
        _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new RemoveAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads?.ToArray(),
                UniqueKey = accessLevelId
            };
            // enqueue our mqtt message
            await _client.EnqueueAsync(p => p.SendQueueMessage("isonas-system", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Working row for add and edit. Controller is the controller ID used as DoorId in
    /// IsonasLevelsDoors, TimeScheduleId is null when no schedule was matched, and CanAssign is
    /// cleared by the rights and filtering checks.
    /// </summary>
    private record MapItem(int Site, int Controller, Guid UniqueKey, int TimeScheduleSet, int? TimeScheduleId, SecurityLevel SecurityLevel, string Description)
    {
        public bool CanAssign { get; set; } = true;

        public string Address => $"{Site}.IS.D{Controller}";
    }
}
