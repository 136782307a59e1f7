/*
 * Removes doors from an access level group's per-controller access levels. It loads the requested
 * doors with their controllers and marks the ones the operator may not remove, based on each
 * door's security level and, when filtering is on, the allowed-items list. It then checks the
 * group's own security level. For each site and controller pair it deletes the matching access
 * level rows, saves, and collects download entries and audit records. The downloads go to
 * ProcessAccessLevelGroupChanges, and only the doors actually removed are returned.
 */
using System.Diagnostics;
using AutoMapper;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;

namespace Flex.Hardware.Mercury.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup,
        IEnumerable<Guid> items)
    {
        using var track = _logger.TrackMethod(Level.Verbose, this, nameof(DeleteItems));
        if (items is null) return Array.Empty<AccessLevelGroupItem>();

        IFlexAudit childAudit = _audit.CreateChild();
        childAudit.Area = AuditArea.AccessLevelGroup;
        childAudit.Action = AuditAction.Edit;

        // This is an inner join on site and SSP against Controller1, so doors with no matching
        // controller are dropped. The security level comes from the low four bits of
        // DistributionMask, and only the exact values 8, 4 and 2 map to a named level. For
        // example, 0x18 & 15 = 8 gives Standard, while 0x1C & 15 = 12 gives Unclassified.
        var itemsToDelete = await _context.Doors
            .Where(p => items.Contains(p.UniqueKey))
            .Join(_context.Controllers, d => new { Site = d.Site, SSP = d.SSP },
                c => new { Site = c.Site, SSP = c.Controller1 },
                (d, c) => new ItemsToDelete(
                    c == null ? default(int?) : (int?)c.Site,
                    c == null ? default(int?) : (int?)c.Controller1,
                    d == null ? default(int?) : (int?)d.DoorID,
                    d == null ? default(Guid?) : (Guid?)d.UniqueKey,
                    d == null ? default(string) : d.Description,
                    c == null ? default(Guid?) : (Guid?)c.UniqueKey,
                    d != null && d.Elevator,
                    (d.DistributionMask & 15) == 8 ? SecurityLevel.Standard
                    : (d.DistributionMask & 15) == 4 ? SecurityLevel.Intermediate
                    : (d.DistributionMask & 15) == 2 ? SecurityLevel.Privileged
                    : SecurityLevel.Unclassified))
            .ToArrayAsync();
        _logger.LogEnumerable(Level.Debug, "Supported Items", itemsToDelete);

        // Doors the operator lacks delete rights for stay in the list with CanAssign cleared. They
        // are logged and skipped later rather than removed.
        foreach (var item in itemsToDelete.Where(p => !_operatorRights[UserRights.AccessLevelGroupDeleteItems.ToSecurityLevel(null, p.SecurityLevel)].HasPermission()))
        {
            item.CanAssign = false;
        }

        var options = await _filtering.RetrieveOptionsAsync();
        // && binds tighter than ||, so either the Operator option alone or both tenant flags
        // together turn on the allowed-items check.
        if (options.Operator || options.TenantsEnabled && options.TenantsFiltering)
        {
            var allowedItems = await _filtering.AllowedItemsAsync();
            foreach (var item in itemsToDelete)
            {
                // An item stays assignable if the allowed list holds either its door key or its
                // controller key.
                if (allowedItems.All(p => p.UniqueKey != item.DoorKey && p.UniqueKey != item.ParentKey))
                {
                    item.CanAssign = false;
                }
            }
        }

        var mask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;
        var securityLevel = UserRights.AccessLevelGroupDeleteItems.ToSecurityLevel(null, mask.Security);
        // This throws after the door query and filtering have already run, but before any row is
        // deleted.
        if (!_operatorRights[securityLevel].HasPermission())
        {
            throw new Exception($"Operator can not make any changes to the access level group due to its security level [{securityLevel}]");
        }

        var download = new List<DownloadItem>();
        var result = new List<AccessLevelGroupItem>();

        // These link rows are only read, so they are not tracked. Each one maps a site and
        // controller to its access level ID and SSP access level.
        var links = await _context.AccessLevelGroups.AsNoTracking()
            .Where(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem)
            .ToListAsync();

        foreach (var group in itemsToDelete.GroupBy(p => new { p.SiteId, p.ControllerId }))
        {
            var link = links.FirstOrDefault(p => p.Site == group.Key.SiteId && p.SSP == group.Key.ControllerId);

            // A site and controller pair with no link for this group is skipped, leaving its doors
            // out of the result.
            if (link is null)
            {
                _logger.LogDebug($"AccessLevelGroup link does not exist. [SiteId: {group.Key.SiteId}] [ControllerId: {group.Key.ControllerId}]");
                continue;
            }

            // These rows are loaded tracked so that Remove below can delete them on save.
            var levels = await _context.AccessLevels.Where(p => p.AccessLevelID == link.AccessLevelID)
                .ToListAsync();

            foreach (var item in group.Where(p => p.DoorId.HasValue))
            {
                if (!item.DoorKey.HasValue) continue;
                if (!item.CanAssign)
                {
                    _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.DoorKey}]");
                    continue;
                }
                var level = levels.FirstOrDefault(p => p.DoorID == item.DoorId.GetValueOrDefault() &&
                                                                   item.DoorId != null);
                if (level is null)
                {
                    _logger.LogDebug($"Access level has already been removed or didn't exist for [DoorId: {item.DoorId}] [AccessLevelId: {link.AccessLevelID}]");
                    continue;
                }
                childAudit.AddHardwareItem(item.Type, item.DoorKey.Value);

                // One entry is added per removed door, so the same link can appear several times
                // in the download list.
                download.Add(new DownloadItem(link.Site, link.SSP,
                    link.SSPAccessLevel, link.SrcSystem));
                _context.AccessLevels.Remove(level);
                result.Add(new AccessLevelGroupItem
                {
                    Address = item.Address,
                    Description = item.DoorDescription,
                    Type = item.Type,
                    ParentKey = item.ParentKey,
                    UniqueKey = item.DoorKey.GetValueOrDefault()
                });
            }
            // Changes are saved once per controller group. Groups saved earlier stay committed if
            // a later group throws.
            await _context.SaveChangesAsync();
        }
        // This runs after all groups have been processed, even when no door was removed and the
        // download list is empty.
        await ProcessAccessLevelGroupChanges(accessLevelGroup.GroupId, download);

        return result;
    }
}
