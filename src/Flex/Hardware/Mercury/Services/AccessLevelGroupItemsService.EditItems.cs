/*
 * Applies an operator's edits to the doors and elevators of an access level group and returns the
 * items it assigned. Requested keys are matched to supported doors, then left-joined to cached
 * time schedules and to floor groups, giving one MapItem per door. Items the operator lacks rights
 * for, or that filtering excludes, are marked unassignable rather than dropped. For each
 * controller linked to the group, the tracked AccessLevel row of each assignable door gets a time
 * schedule or floor group number. Changes are saved and a download is sent only when the context
 * records a change.
 */
using System.Linq.Expressions;
using AutoMapper;
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Humanizer;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using Z.EntityFramework.Plus;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;
using FilteredItem = Flex.Hardware.DataObjects.FilteredItem;

namespace Flex.Hardware.Mercury.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    public async Task<IEnumerable<AccessLevelGroupItem>> EditItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
    {
        // The tracking scope is disposed when the method exits, whichever return path is taken.
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(EditItems));

        // A child audit entry collects every door and elevator touched, and it is passed to
        // Download at the end.
        var audit = _audit.CreateChild();
        audit.Area   = AuditArea.AccessLevelGroup;
        audit.Action = AuditAction.Edit;

        // Materialised once so that the key list, the floor group keys and the join below all read
        // the same array; a request without a FloorGroupKey entry gets a null key.
        var requested = items.Select(p => new
                                           {
                                               UniqueKey       = p.UniqueKey,
                                               TimeScheduleKey = p.TimeScheduleKey,
                                               FloorGroupKey   = p.AdditionalData.TryGetValue("FloorGroupKey", out var val)
                                                                     ? (Guid?)val
                                                                     : null
                                           })
                             .ToArray();

        var doorKeys = requested.Select(p => p.UniqueKey)
                                .ToArray();

        // Leaves out any door whose PackedAddress appears as a DoorId in TKEKiosks or
        // KoneLevelFloorGroups, and keeps only the requested keys, so unknown keys simply match
        // nothing.
        var filteredDoorQuery = _context.Doors.Where(d => _context.TKEKiosks.All(p => p.DoorId != d.PackedAddress) &&
                                                          _context.KoneLevelFloorGroups
                                                                  .All(p => p.DoorId !=
                                                                            d.PackedAddress))
                                              .Where(d => doorKeys.Contains(d.UniqueKey));

        // TimeScheduleSet comes from the door's controller record, so a schedule number is
        // resolved only within that controller's set.
        var supported = await filteredDoorQuery.Select(p => new
                                                               {
                                                                   Site               = p.Site,
                                                                   Controller         = p.SSP,
                                                                   DoorID             = p.DoorID,
                                                                   Elevator           = p.Elevator,
                                                                   UniqueKey          = p.UniqueKey,
                                                                   DistributionMask   = p.DistributionMask,
                                                                   ParentKey          = p.ControllerRecord.UniqueKey,
                                                                   Description        = p.Description,
                                                                   TimeScheduleSet    = p.ControllerRecord.QtyTimezones
                                                               })
                                               .ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", supported);

        // When no requested key survives the filter, nothing is audited, saved or downloaded.
        if (!supported.Any())
            return Array.Empty<AccessLevelGroupItem>();

        var floorGroupKeys = requested.Select(p => p.FloorGroupKey)
                                      .ToArray();

        // FromCacheAsync keeps this query result in memory under the tag with a three second
        // sliding expiration, so repeated edits within that window reuse one list.
        var timeSchedules = (await _context.TimeSchedules.AsNoTracking()
                                           .Select(p => new
                                                        {
                                                            TimeScheduleSet = p.TimeScheduleSet,
                                                            TimeSchedule1   = p.TimeSchedule1,
                                                            UniqueKey       = p.UniqueKey,
                                                            Description     = p.Description
                                                        })
                                           .FromCacheAsync(new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)),
                                                           new[] { "AccessLevelGroupItemsServiceTimeSchedules" }))
                            .ToArray();

        // Assumes each (set, number) pair is unique, since ToDictionary throws on a repeated key.
        var timeScheduleLookup = timeSchedules.ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1));

        var floorGroups = await _context.FloorGroups
                                        .Where(d => floorGroupKeys.Contains((Guid?)d.UniqueKey))
                                        .Select(p => new { SSPFloorGroup = p.SSPFloorGroup, UniqueKey = p.UniqueKey, Description = p.Description })
                                        .ToArrayAsync();

        // Keyed by the floor group unique key, since floor group numbers repeat across
        // controllers.
        var floorGroupLookup = floorGroups.ToDictionary(p => p.UniqueKey);

        // Inner join first, so requests for unsupported doors drop out; each GroupJoin with
        // SelectMany and DefaultIfEmpty then acts as a left join, leaving a null schedule or floor
        // group when the key is null or unmatched. The low four bits of DistributionMask choose
        // the level, for example 0x24 gives 4 and Employee, while 0x0A gives 10 and None because
        // only exact values 8, 4 and 2 match. DistinctBy keeps the first row for a door requested
        // twice.
        var map = requested.Join(supported, p => p.UniqueKey, p => p.UniqueKey,
                                 (i, d) => new
                                           {
                                               i,
                                               d
                                           })
                           .GroupJoin(timeSchedules,
                                      p => p.i.TimeScheduleKey,
                                      p => (Guid?)p.UniqueKey,
                                      (l, r) => new
                                                {
                                                    set     = l,
                                                    results = r
                                                })
                           .SelectMany(p => p.results.DefaultIfEmpty(),
                                       (p, t) => new
                                                 {
                                                     set  = p.set,
                                                     item = t
                                                 })
                           .GroupJoin(floorGroups,
                                      p => p.set.i.FloorGroupKey,
                                      p => (Guid?)p.UniqueKey,
                                      (l, r) => new
                                                {
                                                    set     = l,
                                                    results = r
                                                })
                           .SelectMany(p => p.results.DefaultIfEmpty(),
                                       (p, f) => new MapItem
                                                 {
                                                     Site            = p.set.set.d.Site,
                                                     Controller      = p.set.set.d.Controller,
                                                     Door            = p.set.set.d.DoorID,
                                                     IsElevator      = p.set.set.d.Elevator,
                                                     UniqueKey       = p.set.set.d.UniqueKey,
                                                     Description     = p.set.set.d.Description,
                                                     TimeScheduleSet = p.set.set.d.TimeScheduleSet,
                                                     TimeScheduleId  = p.set.item?.TimeSchedule1,
                                                     FloorGroupKey   = p.set.set.i.FloorGroupKey ?? Guid.Empty,
                                                     FloorGroupId    = f?.SSPFloorGroup,
                                                     SecurityLevel   = (p.set.set.d.DistributionMask & 0xf) == 8 ? SecurityLevel.Visitor
                                                                     : (p.set.set.d.DistributionMask & 0xf) == 4 ? SecurityLevel.Employee
                                                                     : (p.set.set.d.DistributionMask & 0xf) == 2 ? SecurityLevel.Resident
                                                                     : SecurityLevel.None,
                                                     CanAssign       = true
                                                 })
                           .DistinctBy(p => p.UniqueKey)
                           .ToArray();

        // The privilege is derived from each door's own security level; a missing right only
        // clears CanAssign, so the item is logged and skipped later.
        foreach (var item in map)
        {
            var securityPrivilege = UserRights.AccessLevelGroups.ToSecurityLevel(null, item.SecurityLevel);
            if (!_operatorRights[securityPrivilege].HasPermission())
                item.CanAssign = false;
        }

        var filteringOptions = await _filtering.RetrieveOptionsAsync();

        // Allowed item filtering applies only when operator filtering is on, or when tenants are
        // both enabled and filtered.
        if (filteringOptions.Operator || (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering))
        {
            var allowedItems = await _filtering.AllowedItemsAsync();

            foreach (var item in map.Where(i => allowedItems.All(p => p.UniqueKey != i.UniqueKey)))
                item.CanAssign = false;
        }

        // The group's own security level is checked before any AccessLevel row is changed, so a
        // refusal throws with nothing saved.
        var groupRightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var groupSecurityPrivilege = UserRights.AccessLevelGroups.ToSecurityLevel(null, groupRightsMask.Security);
        if (!_operatorRights[groupSecurityPrivilege].HasPermission())
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{groupSecurityPrivilege}]");

        // Holds this group's link rows for the current source system, one looked up per site and
        // controller pair below.
        var linkLookup = await _context.AccessLevelGroups.AsNoTracking()
                                       .Where(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem)
                                       .ToListAsync();

        var updateDownloadItems = new List<DownloadItem>();

        var assignedItems = new List<AccessLevelGroupItem>();

        // Items are handled per controller, because each link row carries the site, controller and
        // access level number used for the download.
        foreach (var group in map.GroupBy(p => new { p.Site, p.Controller }))
        {
            // A controller with no link row for this group is skipped, and its items are neither
            // audited nor returned.
            var link = linkLookup.FirstOrDefault(p => p.Site == group.Key.Site && p.SSP == group.Key.Controller);
            if (link is null)
                continue;

            // Queried with tracking, so the TimeSchedule values set below are what
            // SaveChangesAsync writes; AccessLevelID must have a value, or reading Value throws.
            var parentAccessLevels = await _context.AccessLevels.Where(p => p.AccessLevelID == link.AccessLevelID!.Value)
                                                   .ToListAsync();

            foreach (var item in group)
            {
                // Unassignable items reach this check only when their controller has a link row.
                if (!item.CanAssign)
                {
                    _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                    continue;
                }

                // An item whose door has no AccessLevel row under this access level is left
                // unchanged and not returned.
                var parentAccessLevel = parentAccessLevels.FirstOrDefault(p => p.DoorID == item.Door);
                if (parentAccessLevel is null)
                {
                    _logger.LogVerbose($"Unable to locate AccessLevel record for {Globals.DoorType} [{item.UniqueKey}]");
                    continue;
                }

                // One DownloadItem is added per assigned item, so a controller with several doors
                // appears several times in the list.
                updateDownloadItems.Add(new DownloadItem(link.Site, link.SSP, link.SSPAccessLevel, link.SrcSystem));

                // floor group used for elevators
                if (item.IsElevator)
                {
                    // When no floor group was requested, the elevator falls back to floor group 1.
                    // The floor group details are looked up by the item's requested floor group key.
                    var floorGroupId = item.FloorGroupId ?? 1;
                    // The lookup uses the requested key, which is Guid.Empty when none was
                    // requested, so the returned floor group details are then empty while the
                    // number written is 1.
                    floorGroupLookup.TryGetValue(item.FloorGroupKey, out var floorGroup);

                    // The elevator is audited before the value is compared, so it is recorded even
                    // when its number is unchanged.
                    audit.AddHardwareItem(Globals.ElevatorType, item.UniqueKey);

                    // Returned with the floor group details, or nulls when the lookup failed.
                    assignedItems.Add(new MercuryAccessLevelGroupItem
                                            {
                                                Address             = item.Address,
                                                Type                = Globals.ElevatorType,
                                                UniqueKey           = item.UniqueKey,
                                                Description         = item.Description,
                                                FloorGroupDescription = floorGroup?.Description,
                                                FloorGroupKey       = floorGroup?.UniqueKey
                                            });

                    // For elevators the floor group number is stored in the same TimeSchedule
                    // column that doors use; writing only on a difference keeps an unchanged row
                    // from counting as a change.
                    if (parentAccessLevel.TimeSchedule != floorGroupId)
                        parentAccessLevel.TimeSchedule = floorGroupId;
                }
                // time schedule used for doors
                else
                {
                    // When no schedule was requested or the key matched nothing, the group's
                    // default schedule is used. A schedule missing from the cached list for this
                    // set leaves the schedule details empty.
                    var timeScheduleId = item.TimeScheduleId ?? groupRightsMask.DefaultTimeSchedule;
                    // Example: a door on a controller with set 5, a requested schedule numbered 3,
                    // looks up (5, 3); with no request it uses (5, default schedule number).
                    timeScheduleLookup.TryGetValue((item.TimeScheduleSet, timeScheduleId), out var schedule);

                    // The door is audited before the comparison, so unchanged doors are recorded
                    // too.
                    audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);

                    assignedItems.Add(new AccessLevelGroupItem
                                            {
                                                Address             = item.Address,
                                                Type                = Globals.DoorType,
                                                UniqueKey           = item.UniqueKey,
                                                Description         = item.Description,
                                                TimeScheduleDescription = schedule?.Description,
                                                TimeScheduleKey     = schedule?.UniqueKey
                                            });

                    // A door whose schedule already matches records no change for its row.
                    if (parentAccessLevel.TimeSchedule != timeScheduleId)
                        parentAccessLevel.TimeSchedule = timeScheduleId;
                }
            }
        }

        // When every touched row already held its value, the method returns empty even though
        // items were audited and collected, and no download happens.
        if (!_context.HasChanges())
            return Array.Empty<AccessLevelGroupItem>();

        // Saving comes before the download, so the controllers receive the values just stored.
        await _context.SaveChangesAsync();

        // The list can be empty here when changes came only from other tracked entities.
        if (updateDownloadItems.Any())
            await Download(audit, updateDownloadItems);

        // Holds only the items whose AccessLevel row was found, in controller group order.
        return assignedItems;
    }
}
