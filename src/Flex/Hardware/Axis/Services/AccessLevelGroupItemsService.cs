/*
 * Keeps the set of Axis doors that belong to an access level group, stored as a group link row, an
 * Axis level row and one level-door relation row per door, all read and written through the EF
 * context. Listing methods project doors into items addressed as "1.AX{controller}.D{door}" and
 * clear CanAssign for doors that the operator's rights or the tenant/operator filter exclude.
 * Changing methods first check that the operator may change the group's security level. They then
 * resolve the link (group ID plus source system) to the Axis level whose ID is the link's
 * SSPAccessLevel, and add, reschedule or remove relation rows keyed by that level's UniqueKey.
 * After SaveChangesAsync, and only when some door was added, rescheduled or removed, a private
 * helper enqueues a message on the "axis-system" MQTT queue and then saves the child audit entry.
 */
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.License;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Axis.Commands;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Mqtt;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using MQTTnet.Extensions.ManagedClient;
using Z.EntityFramework.Plus;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Axis.Services;

public class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private readonly ISession _logger;
    /// <summary>
    /// Indexed by a right derived from a security level; HasPermission on the result decides
    /// whether the current operator may touch a door or the group, and Username appears in the skip
    /// warnings.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;
    /// <summary>
    /// Supplies the filter options and the allowed-item list that every listing and item-changing
    /// method except Delete consults.
    /// </summary>
    private readonly IFiltering _filtering;
    /// <summary>
    /// One context serves each method's reads and writes, so HasChanges sees every row the method
    /// staged and one SaveChangesAsync commits them together; DeleteItems instead saves once per
    /// removed door.
    /// </summary>
    private readonly DraravanFusionModel _context;
    /// <summary>
    /// Each changing method takes a child entry from it, and the Download helpers save that child
    /// after enqueuing their message.
    /// </summary>
    private readonly IFlexAudit _audit;
    /// <summary>
    /// Only the three Download helpers use it, each enqueuing one message for the "axis-system"
    /// queue.
    /// </summary>
    private readonly IManagedMqttClient _client;

    public AccessLevelGroupItemsService
    (
        ISession<AccessLevelGroupItemsService> logger,
        DraravanFusionModel context,
        IOperatorRightsStore operatorRights,
        IFiltering filtering,
        IFlexAudit audit,
        IManagedMqttClient client
    )
    {
        _logger = logger;
        _context = context;
        _operatorRights = operatorRights;
        _filtering = filtering;
        _audit = audit;
        _client = client;
    }

    /// <summary>
    /// Exposes the same source-system value that scopes the AccessLevelGroups queries and is
    /// written into links this service creates.
    /// </summary>
    public int Order => Globals.SourceSystem;

    /// <summary>
    /// Returns true only when the license has a "DoorsAXIS" entry whose boolean value is true; a
    /// missing entry gives false and a null license throws ArgumentNullException.
    /// </summary>
    public bool LicenseCheck(DRARAVANFusion license)
    {
        if (license is null)
            throw new ArgumentNullException(nameof(license));

        var axisDoors = license["DoorsAXIS"];
        return axisDoors != null && axisDoors.AsBool;
    }

    /// <summary>
    /// Returns the requested doors the current operator may not assign. Each projected door starts
    /// assignable and loses that when its security level's right is missing or the filter excludes
    /// it. Only the refused doors are returned, and keys that match no Axis door produce nothing.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(CannotAssign));
        // An array lets EF Core translate Contains into an SQL IN list over the requested keys.
        var doorKeys = items.ToArray();
        var results = _context
            .AxisDoors
            .Where(p => doorKeys.Contains(p.UniqueKey))
            .Select
            (
                p => new AccessLevelGroupItem
                {
                    Type = Globals.DoorType,
                    Address = $"1.AX{p.DoorController.ID}.D{p.ID}",
                    Description = p.Description,
                    UniqueKey = p.UniqueKey,
                    SecurityLevel = (Flex.Privileges.Enumerators.SecurityLevel)p.SecLevel,
                    CanAssign = true
                }
            );

        var result = await results.ToArrayAsync();
        foreach (var al in result.Where(p => p.CanAssign == true))
        {
            // The door's security level is turned into an operator right; without permission for
            // that right the door becomes unassignable and ends up in the returned set.
            var security = UserRights.Operators.ToSecurityLevel(null, al.SecurityLevel);
            var bKeepAccessLevel = _operatorRights[security].HasPermission();
            if (!bKeepAccessLevel)
                al.CanAssign = false;
        }

        var criteria = await _filtering.RetrieveOptionsAsync();
        // The allowed-item list is fetched only when operator filtering is on, or when tenants are
        // both enabled and filtering; otherwise only the rights check applies.
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in result)
            {
                // A door stays assignable only if some allowed item matches its UniqueKey or
                // ParentKey; All over an empty allowed list is true, so an empty list refuses
                // every door.
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
            }
        }

        // Keeps the items whose CanAssign is not true, that is, the refused doors.
        return result.Where(p => p.CanAssign != true);
    }

    /// <summary>
    /// Lists the doors linked to the group through the Axis level: the group link, then the level
    /// whose ID equals the link's SSPAccessLevel, then that level's relation rows by LevelKey, then
    /// the doors by DoorKey. Every join is inner, so a missing level, a level without relations or
    /// a relation to an unknown door yields no item. Doors the filter excludes are still returned,
    /// flagged with CanAssign false.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(AccessLevelGroup accessLevelGroup)
    {
        // The nullable casts give both sides of each join the same key type, and time schedule
        // fields are not filled in this projection.
        var results = _context.AccessLevelGroups
            .Where(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem)
            .Join(_context.AxisLevels, link => (int?)link.SSPAccessLevel, level => level.ID, (link, level) => new { link, level })
            .Join(_context.AxisLevelsDoors, ls => (Guid?)ls.level.UniqueKey, sld => sld.LevelKey,
                (link, sld) => new { link, sld })
            .Join(_context.AxisDoors, ls => ls.sld.DoorKey, door => (Guid?)door.UniqueKey, (ls, door) => new { ls, door })
            .Where(p => p.ls.sld.DoorKey.HasValue)
            .Select(
                p =>
                    new AccessLevelGroupItem
                    {
                        Type = Globals.DoorType,
                        UniqueKey = p.ls.sld.DoorKey!.Value,
                        SecurityLevel =
                            (Flex.Privileges.Enumerators.SecurityLevel)p.door.SecLevel,
                        Description = p.door.Description,
                        Address = $"1.AX{p.door.DoorController.ID}.D{p.door.ID}"
                    }
            );

        var items = await results.ToListAsync();

        var criteria = await _filtering.RetrieveOptionsAsync();
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in items)
            {
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
            }
        }

        return items;
    }

    /// <summary>
    /// Lists every Axis door as a candidate, with no security-level rights check. When filtering is
    /// active, doors that match no allowed item are flagged, and the result keeps only items whose
    /// CanAssign is true.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
    {
        var items = await _context.AxisDoors
            .Select(
                p =>
                    new AccessLevelGroupAvailableItem
                    {
                        Type = Globals.DoorType,
                        Address = $"1.AX{p.DoorController.ID}.D{p.ID}",
                        Description = p.Description,
                        UniqueKey = p.UniqueKey,
                        SecurityLevel = (Flex.Privileges.Enumerators.SecurityLevel)p.SecLevel
                    }
            )
            .ToListAsync();

        var criteria = await _filtering.RetrieveOptionsAsync();
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in items)
            {
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    item.CanAssign = false;
            }
        }

        return items.Where(p => p.CanAssign == true);
    }

    /// <summary>
    /// Adds the requested doors to the group's Axis level, creating the group link and the level
    /// when they are absent. Returns only the doors newly related by this call; doors that are
    /// already related, unknown or refused are left out.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> AddItems
    (
        AccessLevelGroup accessLevelGroup,
        IEnumerable<AccessLevelGroupAddItem> items,
        bool force
    )
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(AddItems));
        // This child audit entry collects each added door and is saved by DownloadAddAccessLevel
        // after the message is enqueued.
        var audit = _audit.CreateChild();
        audit.Area = AuditArea.AccessLevelGroup;
        audit.Action = AuditAction.Create;

        // Materialised once because the request is enumerated both for the key list and for the
        // join below.
        var requested = items.ToArray();
        var doorKeys = requested.Select(p => p.UniqueKey).ToArray();
        // An untracked read of just the requested doors; keys with no Axis door drop out here and
        // are ignored for the rest of the call.
        var supportedItems = await _context.AxisDoors.AsNoTracking()
            .Select(
                p =>
                    new
                    {
                        DoorId = p.ID,
                        ControllerId = p.DoorController.ID,
                        p.UniqueKey,
                        p.SecLevel,
                        p.Name
                    }
            )
            .Where(p => doorKeys.Contains(p.UniqueKey))
            .ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);

        // Returning here happens before the group rights check, so a request that names no Axis
        // door never throws for lack of rights.
        if (!supportedItems.Any())
        {
            // no items to be added, all unsupported.
            return Array.Empty<AccessLevelGroupItem>();
        }

        /* Time Schedules */
        var timeSchedules = await _context.TimeSchedules.AsNoTracking()
            .Where(p => p.TimeScheduleSet == 0)
            .Select
            (
                p => new
                {
                    p.TimeScheduleSet,
                    p.TimeSchedule1,
                    p.UniqueKey,
                    p.Description
                }
            )
            .FromCacheAsync
            (
                new MemoryCacheEntryOptions
                {
                    SlidingExpiration = TimeSpan.FromSeconds(3)
                },
                new[] { "AccessLevelGroupItemsServiceTimeSchedules" }
            );

        // Only set-0 schedules are read. The list sits in the Z.EntityFramework.Plus query cache
        // under a tag with a 3-second sliding expiration, so calls within that window reuse it and
        // expiring the tag drops it.
        var schedules = timeSchedules.ToArray();
        // Keyed by schedule number. ToDictionary throws if set 0 holds a number twice, and
        // indexing later throws KeyNotFoundException for a number that is not in set 0.
        var cachedSchedules = schedules.ToDictionary(p => p.TimeSchedule1);

        // Inner join to known doors and left join to schedules by key: a request whose
        // TimeScheduleKey is null or not in set 0 gets schedule number 1. Example: door X with an
        // unknown schedule key becomes MapItem(controller, door, X, 1, level, name).
        var doors = from i in requested
                    join d in supportedItems on i.UniqueKey equals d.UniqueKey
                    join t in schedules on i.TimeScheduleKey equals (Guid?)t.UniqueKey into tJoin
                    from j in tJoin.DefaultIfEmpty()
                    select new MapItem
                    (
                        d.ControllerId ?? 0,
                        d.DoorId ?? 0,
                        d?.UniqueKey ?? Guid.Empty,
                        j?.TimeSchedule1 ?? 1,
                        (Flex.Privileges.Enumerators.SecurityLevel)(d?.SecLevel ?? 0),
                        d?.Name
                    );

        // A door requested twice is kept once, with the schedule of its first occurrence.
        var children = doors.DistinctBy(p => p.UniqueKey).ToArray();
        foreach (var item in children)
        {
            // Refused doors are only flagged here; the relation loop later skips them with a
            // warning, so they never abort the call.
            var itemSecurity = UserRights.Operators.ToSecurityLevel(null, item.SecurityLevel);
            if (!_operatorRights[itemSecurity].HasPermission())
                item.CanAssign = false;
        }

        var criteria = await _filtering.RetrieveOptionsAsync();
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in children)
            {
                // Unlike the listing methods, only UniqueKey is matched against the allowed items
                // here, with no ParentKey check.
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
            }
        }

        /* Inbound must match the OutBound */
        var security = UserRights.Operators.ToSecurityLevel(null, accessLevelGroup.SecurityLevel);
        // The group's own security level is checked after the door flags are set but before any
        // row is touched; if the check fails, it throws and nothing is saved.
        var bAllowKeepAccessLevel = _operatorRights[security].HasPermission();
        if (!bAllowKeepAccessLevel)
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");

        /* Ensure there is an AccessLevelGroup Link */
        var link = await _context.AccessLevelGroups
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        /* Create the link with the first free access level when it does not exist yet */
        if (link is null)
        {
            // Picks the lowest ID in Globals.AccessLevelRange that no Axis level already uses.
            // Example: with used IDs 1, 2 and 4 in a range starting at 1, the new link gets 3; if
            // every ID is taken, Min over the empty set throws InvalidOperationException.
            var usedLevels = await _context.AxisLevels
                .Select(p => p.ID!.Value)
                .ToArrayAsync();
            var freeLevel = Globals.AccessLevelRange.Except(usedLevels).Min();

            link = new Flex.EntityFrameworkCore.AccessLevelGroup
            {
                AccessLevelID = 0,
                GroupID = accessLevelGroup.GroupId,
                Site = 0,
                SSP = 0,
                SSPAccessLevel = freeLevel,
                SrcSystem = Globals.SourceSystem,
                UniqueKey = Guid.NewGuid()
            };
            // The new link is only staged. It is saved together with the level and relations, and
            // by itself it makes HasChanges true.
            await _context.AccessLevelGroups.AddAsync(link);
        }

        var mask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        // A tracked lookup of the level whose ID is the link's SSPAccessLevel; for a link created
        // above, that ID was chosen as unused, so nothing is found and a level is created.
        var level = await _context.AxisLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);

        /* Create the access level when it does not exist yet */
        if (level is null)
        {
            // A new level takes the group's description and the rights mask's default schedule,
            // with both validity dates set to the common default date.
            level = new AxisLevel
            {
                UniqueKey = Guid.NewGuid(),
                ID = link.SSPAccessLevel,
                Description = accessLevelGroup.Description,
                TimeScheduleId = mask.DefaultTimeSchedule,
                ValidFrom = Flex.Common.Globals.DefaultDateTime,
                ValidTo = Flex.Common.Globals.DefaultDateTime
            };
            await _context.AxisLevels.AddAsync(level);
        }

        // Existing relations are looked up by the AxisLevel's UniqueKey, and new relations also
        // store level.UniqueKey as LevelKey, as GetItems and Delete expect.
        var accessLevels = await _context.AxisLevelsDoors
            .Where
            (
                p => p.LevelKey == level.UniqueKey
            )
            .Select(p => p.DoorKey)
            .ToListAsync();

        // downloads collects the door keys for the MQTT message, and result collects the items
        // returned to the caller. A level created in this call has no saved relations, so the
        // existing-door list is empty and every assignable door gets a relation.
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();

        /* Map new door relations to the selected access level */
        foreach (var item in children.Where(p => !accessLevels.Contains(p.UniqueKey)))
        {
            // Doors already related to the level are passed over by the loop filter without a
            // warning; refused doors are logged and skipped.
            if (!item.CanAssign)
            {
                _logger.LogWarning(
                    $"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                continue;
            }

            /* Audit log for child door added to group */
            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
            downloads.Add(item.UniqueKey);
            // The schedule is looked up by the door's schedule number, which the join always set
            // (1 when unmatched). That number must exist in set 0, or this indexing throws before
            // anything is saved.
            result.Add(
                new AccessLevelGroupItem
                {
                    Type = Globals.DoorType,
                    UniqueKey = item.UniqueKey,
                    Address = item.Address,
                    Description = item.Description,
                    TimeScheduleDescription = cachedSchedules[item.TimeScheduleId ?? mask.DefaultTimeSchedule].Description,
                    TimeScheduleKey = cachedSchedules[item.TimeScheduleId ?? mask.DefaultTimeSchedule].UniqueKey
                }
            );
            // The relation stores the level's UniqueKey, not its numeric ID, as LevelKey.
            await _context.AxisLevelsDoors.AddAsync
            (
                new AxisLevelsDoor
                {
                    UniqueKey = Guid.NewGuid(),
                    LevelKey = level.UniqueKey,
                    DoorKey = item.UniqueKey,
                    TimeScheduleId = item.TimeScheduleId ?? mask.DefaultTimeSchedule
                }
            );
        }

        /* No door relations were added */
        if (!_context.HasChanges())
            return Array.Empty<AccessLevelGroupItem>();

        // Rows are committed before the message is enqueued, so an enqueue or audit failure
        // reaches the caller with the relations already saved.
        await _context.SaveChangesAsync();
        // When only the link or level was new and no door was added, they are saved but no message
        // is sent.
        if (downloads.Any())
        {
            /* Download access level for changes doors */
            await DownloadAddAccessLevel(audit, level.UniqueKey, downloads);
        }

        return result;
    }


    /// <summary>
    /// Removes every door relation of the group's Axis level and sends one remove message that
    /// names those doors; the link and level rows themselves are kept.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(AccessLevelGroup accessLevelGroup)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(Delete));
        var audit = _audit.CreateChild();

        /* Inbound */
        var mask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        // Here the permission comes from the rights mask's Security value, whereas AddItems uses
        // the group's SecurityLevel property.
        var security = UserRights.Operators.ToSecurityLevel(null, mask.Security);
        var bAllowKeepAccessLevel = _operatorRights[security].HasPermission();
        if (!bAllowKeepAccessLevel)
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");

        /* Resolve access level group details */
        var link = await _context.AccessLevelGroups
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        // A missing link or level means nothing is related, so the call returns empty without an
        // error.
        if (link is null)
        {
            _logger.LogDebug($"AccessLevelGroup link does not exist for Axis access level. [SiteId: {accessLevelGroup.GroupId}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        var level = await _context.AxisLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);

        if (level is null)
        {
            _logger.LogDebug($"AxisLevel link does not exist for. [Id: {link.SSPAccessLevel}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        /* Door relations of the selected access level */
        var accessLevels = await _context.AxisLevelsDoors
            .Where(p => p.LevelKey == level.UniqueKey)
            .ToListAsync();

        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();

        /* Remove all door relations of the selected access level */
        foreach (var item in accessLevels)
        {
            // This adds the relation's DoorKey, so the remove message names door keys as
            // DoorReferences.
            if (item.DoorKey.HasValue)
                downloads.Add(item.DoorKey.Value);
            // Removals are only staged; the single SaveChangesAsync below commits them together.
            _context.AxisLevelsDoors.Remove(item);
        }

        /* No access levels assigned to delete, already removed */
        if (!_context.HasChanges())
            return Array.Empty<AccessLevelGroupItem>();

        // The message goes out only after the removals are committed, and only when some removed
        // relation had a door key.
        await _context.SaveChangesAsync();
        if (downloads.Any())
        {
            /* Download access level for changes doors */
            await DownloadRemoveAccessLevel(audit, level.UniqueKey, downloads);
        }

        return result;
    }

    /// <summary>
    /// Removes the relations between the group's Axis level and the requested doors, and returns
    /// the doors actually removed. Unknown doors, refused doors and doors not related to the level
    /// are skipped.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(DeleteItems));
        var audit = _audit.CreateChild();
        audit.Area = AuditArea.AccessLevelGroup;
        audit.Action = AuditAction.Delete;

        // Projects the requested Axis doors into ItemsToDelete records; keys that name no Axis
        // door are dropped.
        var supportedItems = await _context.AxisDoors
            .Where(p => items.Contains(p.UniqueKey))
            .Select(
                p =>
                    new ItemsToDelete
                    (
                        p.DoorController.ID,
                        p.ID,
                        p.UniqueKey,
                        p.Description,
                        (Flex.Privileges.Enumerators.SecurityLevel)p.SecLevel
                    )
            )
            .ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);
        foreach (var item in supportedItems)
        {
            var itemSecurity = UserRights.Operators.ToSecurityLevel(null, item.SecurityLevel);
            var bKeepAccessLevel = _operatorRights[itemSecurity].HasPermission();
            if (!bKeepAccessLevel)
                item.CanAssign = false;
        }

        var criteria = await _filtering.RetrieveOptionsAsync();
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in supportedItems)
            {
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
            }
        }

        /* Inbound must match the OutBound */
        var mask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        // The group check runs after the per-door flags are set but before any lookup or removal,
        // so a refusal throws with nothing changed.
        var security = UserRights.Operators.ToSecurityLevel(null, mask.Security);
        var bAllowKeepAccessLevel = _operatorRights[security].HasPermission();
        if (!bAllowKeepAccessLevel)
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");

        /* Ensure there is an AccessLevelGroup Link */
        var link = await _context.AccessLevelGroups
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        /* No link record, no work required */
        if (link is null)
        {
            // Unlike EditItems, a missing link or level is not an error here; nothing is related,
            // so the call returns empty.
            _logger.LogDebug($"AccessLevelGroup link does not exist for Axis access level. [SiteId: {accessLevelGroup.GroupId}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        var level = await _context.AxisLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);

        if (level is null)
        {
            _logger.LogDebug($"AxisLevel link does not exist for. [Id: {link.SSPAccessLevel}]");
            return Array.Empty<AccessLevelGroupItem>();
        }

        /* Door relations of the selected access level */
        var accessLevels = await _context.AxisLevelsDoors
            .Where
            (
                p => p.LevelKey == level.UniqueKey
            )
            .ToListAsync();

        // All relations of the level are loaded once and matched to doors in memory.
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();

        /* Remove the requested door relations from the selected access level */
        foreach (var item in supportedItems)
        {
            // A door without a key cannot match a relation and is skipped silently.
            if (!item.UniqueKey.HasValue)
                continue;

            if (!item.CanAssign)
            {
                _logger.LogWarning(
                    $"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.UniqueKey}]");
                continue;
            }

            // Only the first relation carrying the door's key is removed, so a door related twice
            // to the same level keeps its other rows.
            var accessLevelItem = accessLevels.FirstOrDefault(
                p =>
                    p.DoorKey == item.UniqueKey
            );

            if (accessLevelItem is null)
            {
                _logger.LogDebug($"Access level has already been removed or didn't exist for [DoorId: {item.DoorId}] [AccessLevelId: {link.AccessLevelID}]");
                continue;
            }

            /* Audit log for child door removed to group */
            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey.Value);
            downloads.Add(item.UniqueKey.Value);
            _context.AxisLevelsDoors.Remove(accessLevelItem);
            result.Add
            (
                new AccessLevelGroupItem
                {
                    Address = item.Address,
                    Description = item.Description,
                    Type = Globals.DoorType,
                    UniqueKey = item.UniqueKey.Value,
                }
            );

            // Each removal is saved inside the loop. If a save fails, earlier removals stay
            // committed, later doors are not processed and no message is sent.
            await _context.SaveChangesAsync();
        }

        // The single remove message lists every door removed in this call.
        if (downloads.Any())
        {
            /* Download access level for changes doors */
            await DownloadRemoveAccessLevel(audit, level.UniqueKey, downloads);
        }

        return result;
    }

    /// <summary>
    /// Builds an AddAccessLevel message that carries the level's UniqueKey, the added door keys and
    /// the audit correlation ID, enqueues it for "axis-system", and only then saves the audit
    /// entry. Any exception is logged and rethrown, so an enqueue failure also leaves the audit
    /// unsaved.
    /// </summary>
    private async Task DownloadAddAccessLevel(IFlexAudit audit, Guid accessLevelKey, IEnumerable<Guid> downloads)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(DownloadAddAccessLevel));
        _logger.LogGuid(Level.Debug, nameof(accessLevelKey), accessLevelKey);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new AddAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads.ToArray(),
                UniqueKey = accessLevelKey
            };

            await _client.EnqueueAsync(p => p.SendQueueMessage("axis-system", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Follows the same steps as DownloadAddAccessLevel but sends a DownloadAccessLevel message;
    /// EditItems calls it after rescheduling doors.
    /// </summary>
    private async Task DownloadAccessLevel(IFlexAudit audit, Guid accessLevelKey, IEnumerable<Guid> downloads)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(DownloadAccessLevel));
        _logger.LogGuid(Level.Debug, nameof(accessLevelKey), accessLevelKey);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new DownloadAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads.ToArray(),
                UniqueKey = accessLevelKey
            };

            await _client.EnqueueAsync(p => p.SendQueueMessage("axis-system", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Follows the same steps with a RemoveAccessLevel message; when downloads is omitted,
    /// DoorReferences is null rather than an empty array.
    /// </summary>
    private async Task DownloadRemoveAccessLevel(IFlexAudit audit, Guid accessLevelKey,
        IEnumerable<Guid>? downloads = null)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(DownloadRemoveAccessLevel));
        _logger.LogGuid(Level.Debug, nameof(accessLevelKey), accessLevelKey);
        _logger.LogArray(Level.Debug, nameof(downloads), downloads);
        try
        {
            var message = new RemoveAccessLevel
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId,
                DoorReferences = downloads?.ToArray(),
                UniqueKey = accessLevelKey
            };

            await _client.EnqueueAsync(p => p.SendQueueMessage("axis-system", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Changes the time schedule on existing relations between the group's Axis level and the
    /// requested doors. Unlike AddItems, the link and level must already exist or the call throws.
    /// Returns every matched assignable door, but only when at least one schedule actually changed.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> EditItems
    (
        AccessLevelGroup accessLevelGroup,
        IEnumerable<AccessLevelGroupAddItem> items
    )
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(EditItems));
        var audit = _audit.CreateChild();
        audit.Area = AuditArea.AccessLevelGroup;
        audit.Action = AuditAction.Edit;

        var requested = items.ToArray();
        var doorKeys = requested.Select(p => p.UniqueKey).ToArray();
        var supportedItems = await _context.AxisDoors.AsNoTracking()
            .Select(
                p =>
                    new
                    {
                        DoorId = p.ID,
                        ControllerId = p.DoorController.ID,
                        p.UniqueKey,
                        p.SecLevel,
                        p.Name
                    }
            )

            /* Filter doors to selected items only */
            .Where(p => doorKeys.Contains(p.UniqueKey))
            .ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);
        // As in AddItems, this return comes before the rights check.
        if (!supportedItems.Any())
            return Array.Empty<AccessLevelGroupItem>();

        /* Time Schedules*/
        var timeSchedules = await _context.TimeSchedules.AsNoTracking()
            .Where(p => p.TimeScheduleSet == 0)
            .Select
            (
                p => new
                {
                    p.TimeScheduleSet,
                    p.TimeSchedule1,
                    p.UniqueKey,
                    p.Description
                }
            )
            .FromCacheAsync
            (
                new MemoryCacheEntryOptions
                {
                    SlidingExpiration = TimeSpan.FromSeconds(3)
                },
                new[] { "AccessLevelGroupItemsServiceTimeSchedules" }
            );

        // Uses the same cached set-0 schedule list and dictionary as AddItems, with the same rules
        // for duplicate and missing numbers.
        var schedules = timeSchedules.ToArray();
        var cachedSchedules = schedules.ToDictionary(p => p.TimeSchedule1);

        // As in AddItems, a null or unmatched TimeScheduleKey maps to schedule number 1.
        var doors = from i in requested
                    join d in supportedItems on i.UniqueKey equals d.UniqueKey
                    join t in schedules on i.TimeScheduleKey equals (Guid?)t.UniqueKey into tJoin
                    from j in tJoin.DefaultIfEmpty()
                    select new MapItem
                    (
                        d.ControllerId ?? 0,
                        d.DoorId ?? 0,
                        d?.UniqueKey ?? Guid.Empty,
                        j?.TimeSchedule1 ?? 1,
                        (Flex.Privileges.Enumerators.SecurityLevel)(d?.SecLevel ?? 0),
                        d?.Name
                    );

        var children = doors.DistinctBy(p => p.UniqueKey).ToArray();
        foreach (var item in children)
        {
            var itemSecurity = UserRights.Operators.ToSecurityLevel(null, item.SecurityLevel);
            if (!_operatorRights[itemSecurity].HasPermission())
                item.CanAssign = false;
        }

        var criteria = await _filtering.RetrieveOptionsAsync();
        if (criteria.Operator || (criteria.TenantsEnabled && criteria.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in children)
            {
                if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                    item.CanAssign = false;
            }
        }

        /* Inbound must match the OutBound */
        var mask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var security = UserRights.Operators.ToSecurityLevel(null, mask.Security);
        var bAllowKeepAccessLevel = _operatorRights[security].HasPermission();
        if (!bAllowKeepAccessLevel)
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");

        /* Ensure there is an AccessLevelGroup Link */
        var link = await _context.AccessLevelGroups
            .AsNoTracking()
            .FirstOrDefaultAsync(
                p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        /* Must exist before any mapping can occur */
        if (link is null)
            throw new Exception($"Unable to locate access level group record [{accessLevelGroup.UniqueKey}]. Record must already exist.");

        // The link is read untracked; only the level and relation rows are tracked here, and only
        // relations are modified.
        var level = await _context.AxisLevels
            .FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);

        /* Must exist before any mapping can occur */
        if (level is null)
            throw new Exception($"Unable to locate access level record [{link.SSPAccessLevel}]. Record must already exist.");

        /* Door relations of the selected access level */
        var accessLevels = await _context.AxisLevelsDoors
            .Where
            (
                p => doorKeys.Contains(p.DoorKey!.Value) && p.LevelKey == level.UniqueKey
            )
            .ToListAsync();

        // Relations were loaded only for the requested doors on this level, so a door that is not
        // already related is logged at verbose level and skipped rather than added.
        var downloads = new List<Guid>();
        var result = new List<AccessLevelGroupItem>();
        foreach (var item in children)
        {
            if (!item.CanAssign)
            {
                _logger.LogWarning(
                    $"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                continue;
            }

            var accessLevelItem = accessLevels.FirstOrDefault(p => p.DoorKey == item.UniqueKey);
            if (accessLevelItem is null)
            {
                _logger.LogVerbose($"Unable to locate AxisLevelDoor record for {Globals.DoorType} [{item.UniqueKey}]");
                continue;
            }

            var timeScheduleId = item.TimeScheduleId ?? mask.DefaultTimeSchedule;
            // Indexing throws KeyNotFoundException when the number is not a set-0 schedule, which
            // aborts the call before anything is saved.
            var timeSchedule = cachedSchedules[timeScheduleId];

            /* Audit log for child door added to group */
            audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
            // An unchanged door is still added to the result and to the message, so when any door
            // changes, the message lists every matched door.
            downloads.Add(item.UniqueKey);
            result.Add
            (
                new AccessLevelGroupItem
                {
                    Address = item.Address,
                    Type = Globals.DoorType,
                    UniqueKey = item.UniqueKey,
                    Description = item.Description,
                    TimeScheduleDescription = timeSchedule.Description,
                    TimeScheduleKey = timeSchedule.UniqueKey
                }
            );

            // Example: door A already on schedule 5 and requested with schedule 5's key makes no
            // change. If every door is like A, HasChanges stays false, and the call returns empty
            // and sends nothing.
            if (accessLevelItem.TimeScheduleId != timeScheduleId)
                accessLevelItem.TimeScheduleId = timeScheduleId;
        }

        /* No door relations were changed */
        if (!_context.HasChanges())
            return Array.Empty<AccessLevelGroupItem>();

        await _context.SaveChangesAsync();
        if (downloads.Any())
        {
            /* Download access level for changes doors */
            await DownloadAccessLevel(audit, level.UniqueKey, downloads);
        }

        return result;
    }

    /// <summary>
    /// Logs the items and returns an already completed task with an empty failure list for any
    /// input.
    /// </summary>
    public Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        using var block = _logger.TrackMethod(Level.Verbose, this, nameof(ValidateTimeSchedules));
        _logger.LogEnumerable(Level.Debug, nameof(items), items);

        var failures = new List<ValidationFailure>();

        return Task.FromResult
        (
            failures.AsEnumerable()
        );
    }

    /// <summary>
    /// Per-request door view used by AddItems and EditItems; CanAssign starts true and is cleared
    /// by the rights and filter checks.
    /// </summary>
    private record MapItem
    (
        int ControllerId,
        int DoorId,
        Guid UniqueKey,
        int? TimeScheduleId,
        Flex.Privileges.Enumerators.SecurityLevel SecurityLevel,
        string? Description
    )
    {
        /// <summary>
        /// Example: controller 3 and door 12 give "1.AX3.D12".
        /// </summary>
        public string Address => $"1.AX{ControllerId}.D{DoorId}";
        public bool CanAssign { get; set; } = true;
    }

    /// <summary>
    /// Door view used by DeleteItems. The IDs and key are nullable as projected, and a null ID
    /// renders empty in Address: a null controller with door 7 gives "1.AX.D7".
    /// </summary>
    public record ItemsToDelete
    (
        int? ControllerId,
        int? DoorId,
        Guid? UniqueKey,
        string? Description,
        Flex.Privileges.Enumerators.SecurityLevel SecurityLevel
    )
    {
        public string Address => $"1.AX{ControllerId}.D{DoorId}";
        public bool CanAssign { get; set; } = true;
    }
}
