/*
 * Removes hardware items from an access level group and returns the items whose floor group rows
 * were deleted. The requested records are loaded, each joined to a door when one matches. Each
 * item is then marked unassignable if the operator's rights or the tenant or operator filtering
 * forbid it. The group's own security level is checked before anything changes. Assignable items
 * backed by a door go to _mercuryService in one call. Every assignable item with a matching floor
 * group row is removed, saved, audited and returned, and UpdateFloorGroup runs only if at least
 * one row went.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;


namespace Flex.Hardware.Kone.Services
{
  public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
  {
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items)
    {
      using var session = _logger.TrackMethod(Level.Verbose, this);

      // One audit child covers every removal in this call and is passed on to UpdateFloorGroup.
      var audit = _audit.CreateChild();
      audit.Area = AuditArea.AccessLevelGroups;
      audit.Action = AuditAction.Delete;

      // Left join: a record with no door whose PackedAddress equals its DoorId is kept, and its
      // door fields stay null. The packed value puts GroupId, FloorId and Id in separate bytes
      // under a 0x01 top byte, e.g. 1, 2, 3 gives 16843267 (0x01010203). This only holds while
      // FloorId and Id stay below 256. The low four bits of DistributionMask pick the level, and
      // any value other than 8, 4 or 2 falls to Sysadmins.
      var deleteItemsQuery = _context.KoneDOPs.Where(p => items.Contains(p.UniqueKey))
        .GroupJoin(_context.Doors,
          t => (decimal?)t.DoorId,
          d => d.PackedAddress,
          (t, dOuter) => new
          {
            t,
            dOuter
          })
        .SelectMany(joined => joined.dOuter.DefaultIfEmpty(),
          (joined, d) => new ItemsToDelete(
            joined.t.GroupId,
            joined.t.FloorId,
            joined.t.Id,
            joined.t.UniqueKey,
            16777216 | (joined.t.GroupId * 65536) |
            (joined.t.FloorId * 256) | joined.t.Id,
            (d == null ? joined.t.Description : d.Description) ?? "Kiosk",
            d == null ? (int?)null : d.Site,
            d == null ? (int?)null : d.SSP,
            d == null ? (int?)null : d.DoorID,
            d == null ? (Guid?)null : d.UniqueKey,
            d == null ? (decimal?)null : d.PackedAddress,
            (d.DistributionMask & 0b00001111) == 8 ? SecurityLevel.Partner :
            (d.DistributionMask & 0b00001111) == 4 ? SecurityLevel.Operators :
            (d.DistributionMask & 0b00001111) == 2 ? SecurityLevel.Administrators : SecurityLevel.Sysadmins));

      var deleteItems = await deleteItemsQuery.ToArrayAsync();

      _logger.LogEnumerable(Level.Debug, "Supported Items", deleteItems);

      foreach (var item in deleteItems)
      {
        // Items are flagged rather than dropped, so the loop below can log and skip them.
        var securityLevel = UserRights.CanUnlockAndLockAreas.ToSecurityLevel(null, item.SecurityLevel);
        
        if (!_operatorRights[securityLevel].HasPermission())
        {
          item.CanAssign = false;
        }
      }

      var filteringOptions = await _filtering.RetrieveOptionsAsync();

      // Filtering is consulted only for operator mode, or when tenants are both enabled and
      // filtered; otherwise every item keeps its current flag.
      if (filteringOptions.Operator || (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering))
      {
        var allowedItems = await _filtering.AllowedItemsAsync();

        foreach (var item in deleteItems)
        {
          if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
          {
            item.CanAssign = false;
          }
        }
      }

      // This check runs after the item queries but before any delete, so a refusal leaves nothing
      // changed.
      var validationAccessLevelGroupRightsMask =
        (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

      var accessLevelSecurityLevel = UserRights.CanUnlockAndLockAreas.ToSecurityLevel(null, validationAccessLevelGroupRightsMask.Security);

      if (!_operatorRights[accessLevelSecurityLevel].HasPermission())
      {
        throw new Exception(
          $"Operator can not make any changes to the access level group due to its security level [{accessLevelSecurityLevel}]");
      }

      // With no link, or no floor group rows for its level, the method returns empty before
      // _mercuryService is called.
      var link = await _context.AccessLevelGroups.FirstOrDefaultAsync(p =>
        p.GroupID == accessLevelGroup.GroupId &&
        p.SrcSystem == Globals.SourceSystem);

      if (link == null)
      {
        _logger.LogDebug(
          $"AccessLevelGroup link does not exist for Isonas access level. [SiteId: {accessLevelGroup.GroupId}]");
        return Array.Empty<AccessLevelGroupItem>();
      }

      var level = await _context.KoneLevelFloorGroups.Where(p => p.LevelKey == link.SSPAccessLevel)
        .ToListAsync();

      if (!level.Any())
      {
        _logger.LogDebug($"Kone Floor Level link does not exist for. [Id: {link.SSPAccessLevel}]");
        return Array.Empty<AccessLevelGroupItem>();
      }

      var floorsToUpdate = new List<int>();

      var accessLevelGroupItemsToReturn = new List<AccessLevelGroupItem>();

      // Assignable door-backed items go to the second controller in one call, including items with
      // no floor group row.
      var mercuryIds = deleteItems.Where(p => p.CanAssign && p.DoorKey.HasValue).Select(p => p.DoorKey!.Value).ToArray();

      // Door-backed items reach _mercuryService even if the loop below later finds no floor group
      // row for them, so they can be deleted there yet be missing from the returned list.
      if (mercuryIds.Any())
      {
        await _mercuryService.DeleteItems(accessLevelGroup, mercuryIds);
      }

      foreach (var item in deleteItems)
      {
        if (!item.CanAssign)
        {
          _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.UniqueKey}]");
          continue;
        }

        // Rows are matched by comparing the floor group's DoorId with the item's PackedAddress.
        var koneLevelFloorGroup =
          level.FirstOrDefault(p => p.DoorId == item.PackedAddress);

        if (koneLevelFloorGroup == null)
        {
          _logger.LogDebug(
            $"Access level has already been removed or didn't exist for [Kiosk: {item.UniqueKey}] [AccessLevelId: {link.AccessLevelID}]");
          continue;
        }

        audit.AddHardwareItem(Globals.KioskType, item.UniqueKey);

        // The collected ids only decide whether UpdateFloorGroup runs; they are not passed to it.
        floorsToUpdate.Add(item.KioskId);

        _context.KoneLevelFloorGroups.Remove(koneLevelFloorGroup);

        accessLevelGroupItemsToReturn.Add(new AccessLevelGroupItem
        {
          Address = item.Address,
          Description = item.Description,
          Type = Globals.KioskType,
          UniqueKey = item.UniqueKey
        });

        // Saving inside the loop commits each removal on its own, so rows removed before a failure
        // stay removed.
        await _context.SaveChangesAsync();
      }

      if (floorsToUpdate.Any())
      {
        await UpdateFloorGroup(audit, accessLevelGroup.UniqueKey);
      }

      // Items skipped for rights or for a missing row are not included.
      return accessLevelGroupItemsToReturn;
    }
  }
}
