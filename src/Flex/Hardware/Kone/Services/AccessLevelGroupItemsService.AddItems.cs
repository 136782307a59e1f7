/*
 * Adds elevator panel items to an access level group and returns the ones newly linked. The
 * requested keys are matched to panels and their doors, then to floor groups. Each match gets a
 * security level from the door's distribution mask and is marked unassignable when operator rights
 * or tenant filtering deny it. A group link and a panel access level are found or created. Then,
 * per site and controller, parent doors go to the controller service and one level-to-floor-group
 * row is added for each assignable panel not yet linked. Changes are saved once at the end, and
 * floor groups are refreshed only when rows were added.
 */
using AutoMapper;
using Flex.API;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Flex.Relay.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AccessLevelGroup = Flex.EntityFrameworkCore.AccessLevelGroup;

namespace Flex.Hardware.Kone.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force)
    {
        using var tracker = _logger.TrackMethod(Level.Verbose, this, nameof(AddItems));

        // The child audit collects one hardware entry per inserted row further down.
        var audit = _audit.CreateChild();
        audit.Area = AuditArea.AccessLevelGroups;
        audit.Action = AuditAction.Add;

        // A missing FloorGroupKey gives null, which matches no floor group in the later join, so
        // that item gets id 0, an empty key and an empty name.
        var keys = items.Select(p => new
        {
            p.UniqueKey,
            FloorGroupKey = p.AdditionalData.TryGetValue("FloorGroupKey", out var key) ? (Guid?)key : default(Guid?)
        }).ToArray();

        var doorKeys = keys.Select(p => p.UniqueKey).ToArray();

        // Left join: panels whose DoorId matches no door's PackedAddress are still returned, with
        // all door fields null.
        var dops = await (from t in _context.KoneDOPs.Where(p => doorKeys.Contains(p.UniqueKey))
                          join d in _context.Doors on (decimal?)t.DoorId equals d.PackedAddress into dOuter
                          from d in dOuter.DefaultIfEmpty()
                          select new
                          {
                              // Only the low four bits of DistributionMask matter later; e.g. 19 &
                              // 15 = 3 gives Partial, and a null mask falls to the default level.
                              t.GroupId,
                              t.FloorId,
                              t.Id,
                              t.UniqueKey,
                              t.Description,
                              Site = d == null ? null : (int?)d.Site,
                              Controller = d == null ? null : (int?)d.SSP,
                              DoorId = d == null ? null : (int?)d.DoorID,
                              PackedAddress = d == null ? null : d.PackedAddress,
                              DistributionMask = d == null ? null : (int?)d.DistributionMask,
                              DoorKey = d == null ? null : (Guid?)d.UniqueKey,
                              TimeScheduleSet = d == null ? null : (int?)d.ControllerRecord.QtyTimezones
                          }).ToArrayAsync();

        _logger.LogEnumerable(Level.Debug, "Supported Items", dops);

        // None of the requested keys is a panel, so nothing is created or saved.
        if (!dops.Any())
            return Array.Empty<AccessLevelGroupItem>();

        // All floor groups are loaded so the join below can run in memory against the requested
        // keys.
        var floorGroups = await _context.KoneFloorGroups.ToArrayAsync();

        // The join keeps only requested keys that matched a panel, and DistinctBy keeps only the
        // first item for each key.
        var supported = (from i in keys
                         join d in dops on i.UniqueKey equals d.UniqueKey into dOuter
                         from d in dOuter
                         join f in floorGroups on i.FloorGroupKey equals (Guid?)f.UniqueKey into fOuter
                         from f in fOuter.DefaultIfEmpty()
                         select new MapItem(
                             d?.GroupId ?? 0,
                             d?.FloorId ?? 0,
                             d?.Id ?? 0,
                             d?.Site ?? 0,
                             d?.Controller ?? 0,
                             d?.DoorId ?? 0,
                             d?.PackedAddress ?? 0,
                             d?.UniqueKey ?? Guid.Empty,
                             d?.DoorKey ?? Guid.Empty,
                             f?.Id ?? 0,
                             f?.UniqueKey ?? Guid.Empty,
                             f?.Name ?? string.Empty,
                             (d?.DistributionMask & 15) switch
                             {
                                 1 or 3 => SecurityLevel.Partial,
                                 2 => SecurityLevel.Both,
                                 4 => SecurityLevel.Public,
                                 8 => SecurityLevel.Restricted,
                                 _ => default
                             },
                             d?.Description))
            .DistinctBy(p => p.UniqueKey).ToArray();

        foreach(var item in supported)
        {
            // The hardware right is chosen from the item's security level; without permission the
            // item stays in the list but is later skipped with a warning.
            var rights = Flex.Privileges.UserRights.HardwareKones.ToSecurityLevel(null, item.SecurityLevel);
            if (!_operatorRights[rights].HasPermission())
            {
                item.CanAssign = false;
            }
        }
        

        var filteringOptions = await _filtering.RetrieveOptionsAsync();
        // Filtering applies for operator filtering or active tenant filtering. An item stays
        // assignable only if its own key or its parent key is in the allowed list, so an empty
        // list blocks every item.
        if (filteringOptions.Operator || (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering))
        {

            var allowedItems = await _filtering.AllowedItemsAsync();

            foreach (var item in supported)
            {
                if(allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                {
                    item.CanAssign = false;
                }
            }
        }

        var supportedIds = new List<int>();
        var result_items = new List<AccessLevelGroupItem>();

        var model = _context.AccessLevelGroups.AsNoTracking();

        // An existing link for this group and source system is reused, so its access level number
        // stays stable across calls.
        var link = await model.FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);

        if (link == null)
        {
            // Picks the lowest number in the range not yet used by a panel access level; e.g. with
            // 1 to 5 in range and 1 and 2 taken, 3 is used. An exhausted range makes Min throw
            // InvalidOperationException.
            var min = Enumerable.Min(Globals.AccessLevelRange.Except(await _context.KoneAccessLevels.Select(p => p.ID).ToArrayAsync()));

            link = new AccessLevelGroup
            {
                AccessLevelID = 0,
                GroupID = accessLevelGroup.GroupId,
                Site = 0,
                SSP = 0,
                SSPAccessLevel = min,
                SrcSystem = Globals.SourceSystem,
                UniqueKey = System.Guid.NewGuid()
            };

            await _context.AccessLevelGroups.AddAsync(link);
        }

        var rightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

        // The access level is looked up by the link's number, so a new or an existing link both
        // end with a matching level record.
        var kal = await _context.KoneAccessLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);

        if (kal == null)
        {
            kal = new();
            kal.ID = link.SSPAccessLevel;
            kal.Description = accessLevelGroup.Description;
            kal.DefaultTZ = rightsMask.DefaultTimeSchedule;
            // Both validity bounds get the same default date.
            kal.ValidFrom = Flex.Common.Globals.DefaultDateTime;
            kal.ValidTo = Flex.Common.Globals.DefaultDateTime;
            await _context.KoneAccessLevels.AddAsync(kal);
        }

        foreach (var g in supported.GroupBy(p => new { Site = p.Site, Controller = p.Controller }))
        {
            
            // Parent doors of assignable items go to the controller service before the level
            // links are written.
            var ids = g.Where(p => p.CanAssign && p.ParentKey != Guid.Empty).Select(p => p.ParentKey).ToArray();

            // Receives the same force flag, and runs even when ids is empty.
            await _mercuryService.AddItems(
                accessLevelGroup,
                ids.Select(p => new AccessLevelGroupAddItem { UniqueKey = p }), force);

            // Reads saved rows only, so rows added earlier in this loop are not in this list until
            // SaveChangesAsync.
            var linkedDopIds = await _context.KoneLevelFloorGroups.Where(p => p.LevelKey == link.SSPAccessLevel).Select(p => p.DOPId).ToListAsync();

            var unlinkedItems = g.Where(p => !linkedDopIds.Contains((int)p));

            foreach (var item in unlinkedItems)
            {
                
                // Unassignable items are logged and skipped, and stay out of the audit and the
                // result.
                if (!item.CanAssign)
                {
                    _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                    continue;
                }

                int doorId = 0;
                // A null PackedAddress or one outside the int range leaves doorId at 0; e.g.
                // 3000000000 stays 0.
                if (item.PackedAddress is not (> int.MaxValue or < int.MinValue))
                    doorId = decimal.ToInt32(item.PackedAddress ?? 0);

                await _context.KoneLevelFloorGroups.AddAsync(new()
                {
                    LevelKey = kal.ID,
                    DoorId = doorId,
                    DoorKey = default,
                    FloorGroupId = item.FloorGroupId ?? 0,
                    DOPId = (int)item
                });

                audit.AddHardwareItem(Globals.KioskType, item.UniqueKey);
                supportedIds.Add((int)item);
                result_items.Add(new ElevatorAccessLevelGroupItem() { Address = item.Address, Type = Globals.KioskType, UniqueKey = item.UniqueKey, Description = item.Description, FloorGroupKey = item.FloorGroupKey, FloorGroupDescription = item.FloorGroupDescription });

            }
        }

        // When the link, the level and every item already existed, nothing is saved and an empty
        // result comes back.
        if (!_context.HasChanges())
            return Array.Empty<AccessLevelGroupItem>();

        await _context.SaveChangesAsync();

        // Floor groups are refreshed only after at least one row was added and saved.
        if (supportedIds.Any())
            await UpdateFloorGroup(audit, accessLevelGroup.UniqueKey);

        // Holds only the items linked in this call, not ones linked before.
        return result_items;
    }
}
