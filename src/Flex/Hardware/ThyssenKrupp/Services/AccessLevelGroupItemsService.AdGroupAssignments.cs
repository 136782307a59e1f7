/*
 * Manages the elevator entries, kiosks and floor groups, that belong to access level groups: it
 * creates a group with items, removes items, lists a group's items and links groups to directory
 * role IDs. Creating and removing both load the requested items from the kiosk, floor-group and
 * item tables and key them by (key, parent) pairs built with toKeyTuple. An item is kept only when
 * its site and controller match its parent's, and an empty selection throws FlexCoreException 500.
 * Door links are saved through the shared _dbContext in batches of 5000. After that, tenant
 * door-order updates run, and the entries they return get SevRequested set and saved. Most methods
 * wrap their work in SiMethodEnter and a SiMethodExit inside finally.
 */
using Flex.API.DataObjects;
using Gurock.SmartInspect;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Flex.Privileges.Enumerators;
using Flex.Authorization;
using Microsoft.AspNetCore.Http;
using Flex.Hardware.DataObjects;
using AutoMapper;
using Flex.Common;
using Flex.Hardware.Services.Abstractions;
using Flex.EntityFrameworkCore.Sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.Hardware.ThyssenKrupp.Services
{
    /// <summary>
    /// Thyssen Krupp-specific methods to handle access level groups
    /// </summary>
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        /// <summary>
        /// Builds a new group from the requested items. It resolves floor groups and kiosks from
        /// the database, keeps the items that pass the parent and site checks, and sets the group's
        /// hardware mask. It then creates the group, links its doors and queues the follow-up
        /// updates, and finally returns a fresh read of the group's items. A request item counts as
        /// a floor item when its UniqueKey differs from its ParentKey, and as a kiosk item when the
        /// two are equal.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> CreateAccessLevelGroupAndAddItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force = false)
        {
            SiMethodEnter();
            try
            {
                // A newly created group is always marked editable before AddAsync stores it.
                accessLevelGroup.IsEditable = true;

                // in order to correctly validate kiosk-level permissions, we need to know if there are any
                // contingent floor-level permissions that will be added at the same time -- so first,
                // we determine what floor-level permissions are involved (if any)
                var floorItemKeys = items.Where(i => i.UniqueKey != i.ParentKey).Select(i => toKeyTuple((i.UniqueKey, i.ParentKey))).ToArray();

                // Filters on an anonymous (Key, ParentKey) pair so one query matches both parts of
                // the composite key. The projection exposes UniqueKey as nullable so its shape
                // matches the tuples built by toKeyTuple.
                var floorItems = await _dbContext.TKEFloorGroup
                    .Select(f => new
                    {
                        f.Id,
                        KeyOrNull = (Guid?)f.UniqueKey,
                        f.Name,
                        ParentKey = f.FloorGroupKey,
                        f.Site,
                        f.Controller,
                        f.Location,
                        f.FloorNo,
                        f.GroupNo,
                        f.DistributionMask,
                        f.Description,
                        f.DoorId,
                        f.PackedAddress
                    })
                    .Where(f => floorItemKeys.Contains(new { Key = f.KeyOrNull, f.ParentKey }))
                    .AsNoTracking()
                    .ToArrayAsync();

                // These pairs are the floor groups that exist in the database. They decide both
                // which requests count as kiosk candidates and which kiosk dictionary entries keep
                // their data.
                var floorGroupKeys = floorItems.Select(f => toKeyTuple((f.KeyOrNull, f.ParentKey))).ToArray();
                // Kiosk-level candidates are the items that are their own parent, plus any item
                // whose (key, parent) pair matched an existing floor group in the query above.
                var kioskItemKeys = items.Where(i => i.UniqueKey == i.ParentKey || floorGroupKeys.Contains((i.UniqueKey, i.ParentKey))).ToArray();

                // now query for the kiosk-level permissions based on the presence of any floor-level permissions
                var kioskItems = await _dbContext.TKEKiosk
                    .Select(k => new MapItem(
                        k.GroupNo ?? 0,
                        k.FloorNo ?? 0,
                        k.KioskNo ?? 0,
                        k.Location ?? 0,
                        k.Site ?? 0,
                        k.Controller ?? 0,
                        k.DoorId ?? 0,
                        k.PackedAddress ?? 0,
                        k.UniqueKey ?? Guid.Empty,
                        k.DoorKey ?? Guid.Empty,
                        k.IsDed == null,
                        null,
                        floorGroupKeys.Contains((k.DoorKey ?? Guid.Empty, k.UniqueKey ?? Guid.Empty)) ? (Guid?)k.DoorKey : null,
                        k.Name ?? string.Empty,
                        k.IsDed == null ? SecurityLevel.Deny :
                            (((byte)k.DistributionMask & 15) == 3) ? SecurityLevel.Governed : ((((byte)k.DistributionMask & 15) == 1) ? SecurityLevel.Secure :
                            ((((byte)k.DistributionMask & 15) == 2) ? SecurityLevel.Unescorted :
                            ((((byte)k.DistributionMask & 15) == 4) ? SecurityLevel.Escort : ((((byte)k.DistributionMask & 15) == 8) ? SecurityLevel.Visitor : SecurityLevel.Deny)))),
                        k.Description
                    ))
                    .Where(k => kioskItemKeys.Contains(new { Key = k.UniqueKey, k.ParentKey }))
                    .AsNoTracking()
                    .ToArrayAsync();

                // Maps each kiosk row to its (key, parent) tuple; a kiosk with no door key maps to
                // a null parent. The value is kept only when that tuple is also a floor-group key,
                // otherwise it is stored as null, so a plain kiosk hit still counts as present but
                // carries no data. ToDictionary throws if two kiosk rows produce the same key
                // tuple.
                var allItems = kioskItems.ToDictionary(x => toKeyTuple((x.UniqueKey, x.ParentKey == Guid.Empty ? null : x.ParentKey)), x =>
                    floorGroupKeys.Contains(toKeyTuple((x.UniqueKey, x.ParentKey == Guid.Empty ? null : x.ParentKey))) ? x : null as MapItem);

                // Floor rows whose parent kiosk is absent or was stored with a null value are
                // skipped. They then have no dictionary entry, so the selection below drops them.
                foreach (var floorItem in floorItems)
                {
                    // A floor item is built only when its parent kiosk was found with data. Its
                    // kiosk number and door key are taken from that kiosk; the other fields come
                    // from the floor-group row.
                    if (allItems.TryGetValue(toKeyTuple((floorItem.ParentKey, null)), out var kioskItem) && kioskItem is not null)
                    {
                        // The key is (floor key, floor parent), so this adds a new entry and
                        // leaves the parent kiosk entry untouched. The low four bits of
                        // DistributionMask pick the level: 3 Governed, 1 Secure, 2 Unescorted, 4
                        // Escort, 8 Visitor, any other value Deny. For example, 0x13 masks to 3
                        // and gives Governed, and 0x10 masks to 0 and gives Deny.
                        allItems[toKeyTuple((floorItem.KeyOrNull, floorItem.ParentKey))] = new MapItem(
                            floorItem.GroupNo ?? 0,
                            floorItem.FloorNo ?? 0,
                            kioskItem.KioskNo,
                            floorItem.Location ?? 0,
                            floorItem.Site ?? 0,
                            floorItem.Controller ?? 0,
                            floorItem.DoorId ?? 0,
                            floorItem.PackedAddress ?? 0,
                            floorItem.KeyOrNull ?? Guid.Empty,
                            kioskItem.DoorKey,
                            false,
                            floorItem.Id,
                            floorItem.KeyOrNull,
                            floorItem.Name ?? string.Empty,
                            (((byte)floorItem.DistributionMask & 15) == 3) ? SecurityLevel.Governed :
                            ((((byte)floorItem.DistributionMask & 15) == 1) ? SecurityLevel.Secure :
                            ((((byte)floorItem.DistributionMask & 15) == 2) ? SecurityLevel.Unescorted :
                            ((((byte)floorItem.DistributionMask & 15) == 4) ? SecurityLevel.Escort :
                            ((((byte)floorItem.DistributionMask & 15) == 8) ? SecurityLevel.Visitor : SecurityLevel.Deny)))),
                            floorItem.Description);
                    }
                }

                // Keeps an item only when it was resolved and it sits on the same site and
                // controller as its parent entry. The lookup keyed on (ParentKey, null) throws
                // KeyNotFoundException when the parent is missing from allItems, so every kept
                // child needs its parent resolved too.
                IEnumerable<Guid> selectItems = (from i in items
                                                 where allItems.ContainsKey(toKeyTuple((i.UniqueKey, i.UniqueKey != i.ParentKey ? i.ParentKey : null))) &&
                                                     allItems[toKeyTuple((i.UniqueKey, i.ParentKey))] is not null && allItems[toKeyTuple((i.ParentKey, null))] is not null &&
                                                     toKeyTuple((allItems[toKeyTuple((i.UniqueKey, i.ParentKey))].Site, allItems[toKeyTuple((i.UniqueKey, i.ParentKey))].Controller))
                                                     == toKeyTuple((allItems[toKeyTuple((i.ParentKey, null))].Site, allItems[toKeyTuple((i.ParentKey, null))].Controller))
                                                 select i.UniqueKey).ToList();
                //if no items can be added, return value for status 500
                if (!selectItems.Any())
                {
                    // No item passed both the existence check and the site/controller check, so
                    // the request ends as status 500 before anything is written.
                    throw new FlexCoreException(500, (string)null);
                }

                // Only the selected items feed into the hardware mask. Items that were filtered
                // out do not change the mask.
                accessLevelGroup.Hardware = getAccessLevelGroupHardwareMask(items.Where(i => selectItems.Contains(i.UniqueKey)));
                // AddAsync writes the group using the mapper, both contexts, the authorization
                // repository and the request's host name. The doors are linked only after it
                // returns at least one created group.
                var createdAccessLevelGroups = await accessLevelGroup.AddAsync(_dbContext, _timeAndAttendanceDbContext, _mapper, _authorizationRepository, _httpContext.Request.Host.Host);
                if (createdAccessLevelGroups is null || !createdAccessLevelGroups.Any())
                {
                    // A null or empty creation result returns null. No doors are linked and no
                    // tenant updates run in that case.
                    return null;
                }

                // The keys of the created groups are kept for
                // InitializeAccessLevelGroupAutomatedTransactions further down.
                var accessLevelGroupUniqueKeys = createdAccessLevelGroups.Select(x => x.UniqueKey).ToArray();
                // Links are made for every selected item not marked IsDed.
                var doorKeys = items.Where(i => !i.IsDed && selectItems.Contains(i.UniqueKey)).Select(i => i.UniqueKey).ToArray();
                // A single mapped entity serves every batch, so rows added to its
                // TKELevelFloorGroup collection build up across batches rather than being
                // replaced.
                var link = _mapper.Map<Flex.EntityFrameworkCore.AccessLevelGroup>(accessLevelGroup);
                // Doors are linked in batches of 5000 keys. Each batch assigns
                // link.TKELevelFloorGroup again and then saves.
                while (doorKeys.Length > 0)  //in chunks of 5000  
                {
                    // Example: 12000 door keys run as batches of 5000, 5000 and 2000. Each batch
                    // is saved before the next one is taken, and an empty key array skips the loop
                    // entirely.
                    var currentKeys = doorKeys.Take(5000).ToArray();
                    await linkDoorsToAccessLevelGroups(currentKeys, link);
                    doorKeys = doorKeys.Skip(5000).ToArray();
                }

                // Automated transactions are queued for the created groups before the tenant
                // door-order updates run.
                InitializeAccessLevelGroupAutomatedTransactions(accessLevelGroupUniqueKeys);
                // Tenant door-order updates must finish before the entries they return are
                // flagged, because the SevRequested flag is set on exactly those entries.
                var entries = await Task.WhenAll(_dbContext.UpdateDoorOrderTenant(_dbContext));
                // Setting SevRequested saves the context a second time, after the door-link saves
                // done inside the loop.
                await updateSevRequestBitInAffectedHardware(entries);
                // The result is read back from the database through GetAccessLevelGroupItems, so
                // it reflects what was stored rather than the request.
                return await GetAccessLevelGroupItems(accessLevelGroup);
            }
            finally
            {
                // Runs on every exit path, including the FlexCoreException thrown for an empty
                // selection.
                SiMethodExit();
            }
        }

        /// <summary>
        /// remove item from access level group
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> Remove(AccessLevelGroup accesslevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force = false)
        {
            // Removes items from an existing group. Floor items whose parent kiosk is not in the
            // request are resolved from the floor-group table. Kiosks that are needed only because
            // of a floor item are added from the request itself. All other items are looked up in
            // the item table. The group is changed only when every requested item passes the
            // checks.
            SiMethodEnter();
            try
            {
                // A group with an empty key cannot be loaded, so the method returns null instead
                // of querying.
                if (accesslevelGroup.UniqueKey == Guid.Empty) return null;
                // The group is loaded with SecurityLevelMask.None, so only the scope filter in
                // GetAccessLevelGroupByKey applies and no rights check is made.
                AccessLevelGroup accesslevelGroupTEMP = await GetAccessLevelGroupByKey(accesslevelGroup.UniqueKey, SecurityLevelMask.None);
                // The editable flag is copied from the stored group onto the caller's object. When
                // the lookup fails it falls back to true, but the next line then returns null.
                accesslevelGroup.IsEditable = accesslevelGroupTEMP?.IsEditable ?? true;
                // A group the lookup cannot return, for example one outside the approved scopes,
                // yields null in the same way as an empty key.
                if (accesslevelGroupTEMP is null) return null;
                // The mask is computed from all requested items, not only the selected ones, and
                // it is set on the loaded copy rather than on the caller's object.
                accesslevelGroupTEMP.Hardware = getAccessLevelGroupHardwareMask(items);

                // in order to correctly handle kiosk and floor level permissions, we need to get all
                // the floor group items specified, along with the parent kiosk items for the floor items,
                // and all other items specified in th request... any floor-level permissions without a parent
                // kiosk-level permission in the request will be deleted (since the kiosk-level permission
                // is the parent of the floor-level by definition), while any kiosk-level permissions not
                // specified in the request (i.e. because it is only needed from its corresponding
                // floor-level item) will be ignored... all other items will be delete exactly as-requested
                var floorItemKeys = items.Where(i => i.UniqueKey != i.ParentKey).Select(i => toKeyTuple((i.UniqueKey, i.ParentKey))).ToArray();

                // The floor-group filter runs in the database before the projection, and it needs
                // only key, parent, site and controller.
                var floorItems = await _dbContext.TKEFloorGroup
                    .Where(f => floorItemKeys.Contains(new { Key = (Guid?)f.UniqueKey, ParentKey = f.FloorGroupKey }))
                    // include all properties necessary for MapItem
                    .Select(f => new
                    {
                        f.UniqueKey,
                        ParentKey = f.FloorGroupKey,
                        f.Site,
                        f.Controller
                    })
                    .AsNoTracking()
                    .ToArrayAsync();

                // These pairs are the requested floor items that exist in the floor-group table.
                var floorGroupKeys = floorItems.Select(f => toKeyTuple((f.UniqueKey, f.ParentKey))).ToArray();

                // An item is a kiosk candidate when it is its own parent or when it names an
                // existing floor group. These candidates are left out of the chunked item-table
                // query below.
                var kioskItemKeys = items.Where(i => i.UniqueKey == i.ParentKey || floorGroupKeys.Contains((i.UniqueKey, i.ParentKey))).ToArray();

                // Non-kiosk items are queried in chunks of QueryChunkSize so that each IN-list
                // stays bounded. The chunks run one after another, and the results
                // are then flattened and marked IsDed.
                var allItems = (await runInSequence(Chunk(items.Where(i => !kioskItemKeys.Contains(i)).ToArray(), QueryChunkSize),
                    chunk => _dbContext.AccessLevelGroupItem
                        .Where(i => chunk.Contains(new AccessLevelGroupAddItem
                        {
                            UniqueKey = i.UniqueKey,
                            ParentKey = i.ParentKey
                        }))
                        // include all properties necessary for MapItem
                        .Select(i => new
                        {
                            i.Site,
                            i.Controller,
                            i.UniqueKey,
                            ParentKey = i.ParentKey == null ? Guid.Empty : i.ParentKey
                        })
                        .AsNoTracking()
                        .ToArrayAsync())
                    .SelectMany(a => a))
                    .Select(i => new MapItem
                    {
                        Site = i.Site,
                        Controller = i.Controller,
                        IsDed = true,
                        UniqueKey = i.UniqueKey,
                        ParentKey = i.ParentKey
                    }).ToList();

                // Each kiosk candidate adds one or more entries to allItems. This is how the kiosk
                // and floor-group keys become available to the selection step.
                foreach (var kioskKey in kioskItemKeys)
                {
                    // A kiosk key that names a floor group becomes a non-IsDed entry built from
                    // that floor row. Any other kiosk key adds each request item whose parent is
                    // this kiosk.
                    if (floorGroupKeys.Contains(kioskKey))
                    {
                        // First cannot miss here, because floorGroupKeys was built from floorItems
                        // using the same key and parent.
                        var parent = floorItems.First(i => i.UniqueKey == kioskKey.UniqueKey && i.ParentKey == kioskKey.ParentKey);
                        allItems.Add(new MapItem
                        {
                            Site = parent.Site,
                            Controller = parent.Controller,
                            IsDed = false,
                            UniqueKey = parent.UniqueKey,
                            ParentKey = parent.ParentKey
                        });
                    }
                    else
                    {
                        // These entries take their site and controller from the request items
                        // rather than from the database, and every one is marked IsDed.
                        allItems.AddRange(items.Where(i => i.ParentKey == kioskKey.UniqueKey).Select(i => new MapItem
                        {
                            Site = i.Site,
                            Controller = i.Controller,
                            IsDed = true,
                            UniqueKey = i.UniqueKey,
                            ParentKey = i.ParentKey
                        }));
                    }
                }

                // Duplicates can occur because the chunk results and the kiosk expansion overlap.
                // GroupBy keeps the first entry per key so that ToDictionary does not throw.
                var allItemsByKey = allItems
                    .GroupBy(x => toKeyTuple((x.UniqueKey, x.ParentKey == Guid.Empty ? (Guid?)null : x.ParentKey)))
                    .ToDictionary(g => g.Key, g => g.First());

                // An item is kept when its own lookup key is present in allItemsByKey. The site
                // and controller of its entry must also equal those of the parent entry keyed as
                // (ParentKey, null). When the first check passes but either indexed entry is
                // missing, the indexer throws KeyNotFoundException instead of skipping the item.
                IEnumerable<Guid> selectItems = (from i in items
                                                 where allItemsByKey.ContainsKey(toKeyTuple((i.UniqueKey, i.UniqueKey != i.ParentKey ? i.ParentKey : null)))
                                                 && toKeyTuple((allItemsByKey[toKeyTuple((i.UniqueKey, i.ParentKey))].Site, allItemsByKey[toKeyTuple((i.UniqueKey, i.ParentKey))].Controller)) == toKeyTuple((allItemsByKey[toKeyTuple((i.ParentKey, null))].Site, allItemsByKey[toKeyTuple((i.ParentKey, null))].Controller))
                                                 select i.UniqueKey).ToList();
                //if no items can be added, return value for status 500
                if (!selectItems.Any())
                {
                    // An empty selection ends the call before the junction is touched or the group
                    // is read back.
                    throw new FlexCoreException(500, (string)null);
                }
                else
                {
                    // The junction is removed only when every requested item was selected. A
                    // partial match leaves the group unchanged but still returns its current
                    // items.
                    if (selectItems.Count() == items.Count())
                    {
                        // The junction removal receives the full request and the selected keys.
                        // Its return value is discarded, because the method reads the items again
                        // below.
                        _ = await accesslevelGroupTEMP.RemoveAccessLevelGroupJunction(_dbContext, items, selectItems);
                    }
                }

                // Reads the items of the caller's group without a rights mask, so the result
                // matches the removal whether or not it ran.
                return await GetAccessLevelGroupItems(accesslevelGroup);
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Lists the kiosk and floor-group entries linked to a group. The entries are filtered by
        /// the group's hardware subtypes and by a parent check, then returned as Kiosk or ELEVE
        /// items. A null group, or one the scoped lookup cannot return or the mask does not
        /// authorize, gives null.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> GetAccessLevelGroupItems(AccessLevelGroup accesslevelGroup, SecurityLevelMask securityLevelMask = SecurityLevelMask.None)
        {
            SiMethodEnter();
            try
            {
                // A null group returns null before any logging of the lookup or any query.
                if (accesslevelGroup is null)
                {
                    return null;
                }
                var list = new List<AccessLevelGroupItem>();
                // Positions 0, 1 and 2 of the subtype list are used in the query below, so it
                // needs at least three entries.
                var hardwareSubTypes = accesslevelGroup.GetHardwareSubTypes();
                // The stored group supplies the AccessLevelGroupID that the query filters on. The
                // caller's object is used only for its key and hardware subtypes.
                var accessLevelGroupTemp = await GetAccessLevelGroupByKey(accesslevelGroup.UniqueKey, securityLevelMask);
                if (accessLevelGroupTemp is null)
                {
                    return null;
                }
                // A default Hardware value is treated as Unknown.
                accessLevelGroupTemp.Hardware = accessLevelGroupTemp.Hardware == default ? AccessLevelGroupRightsMask.Unknown : accessLevelGroupTemp.Hardware;

                // IsDed lines must have a controller hardware type equal to the OR of the first
                // two subtypes. All other lines must have a kiosk whose hardware type equals the
                // third subtype. Each line is left-joined to its floor group, so a line without
                // one gets zero and empty values. An item is then joined to the entries whose key
                // equals its ParentKey.
                IQueryable<AccessLevelGroupAvailableItem> items =
                    _dbContext.TKELevelFloorGroup
                    .Where(i => i.AccessLevelGroupID == accessLevelGroupTemp.AccessLevelGroupID &&
                        ((i.IsDed == true && i.ControllerHardwareType == ((byte)hardwareSubTypes[0] | (byte)hardwareSubTypes[1])) ||
                            ((i.IsDed == false || i.IsDed == null) && (i.Kiosk.HardwareType.HasValue && i.Kiosk.HardwareType == (int)hardwareSubTypes[2]))))
                    .GroupJoin(_dbContext.TKEFloorGroup,
                        lfg => lfg.FloorGroupKey,
                        fg => fg.UniqueKey,
                        (lfg, fOuter) => fOuter.DefaultIfEmpty().Select(fg => new MapItem
                        {
                            GroupNo = lfg.Kiosk == null ? 0 : lfg.Kiosk.GroupNo ?? 0,
                            FloorNo = lfg.Kiosk == null ? 0 : lfg.Kiosk.FloorNo ?? 0,
                            KioskNo = lfg.Kiosk == null ? 0 : lfg.Kiosk.KioskNo ?? 0,
                            Location = lfg.Kiosk == null ? 0 : lfg.Kiosk.Location ?? 0,
                            Site = lfg.Kiosk == null ? 0 : lfg.Kiosk.Site ?? 0,
                            Controller = lfg.Kiosk == null ? 0 : lfg.Kiosk.Controller ?? 0,
                            DoorId = lfg.Kiosk == null ? 0 : lfg.Kiosk.DoorId ?? 0,
                            PackedAddress = lfg.Kiosk == null ? 0 : lfg.Kiosk.PackedAddress ?? 0,
                            UniqueKey = lfg.Kiosk == null ? Guid.Empty : lfg.Kiosk.UniqueKey ?? Guid.Empty,
                            DoorKey = lfg.Kiosk == null ? Guid.Empty : lfg.Kiosk.DoorKey ?? Guid.Empty,
                            IsDed = lfg.Kiosk == null,
                            FloorGroupID = fg == null ? 0 : fg.Id,
                            ParentKey = fg == null ? Guid.Empty : fg.UniqueKey,
                            Name = fg == null ? string.Empty : fg.Name,
                            SecurityLevel = lfg.Kiosk == null ? SecurityLevel.Deny : (((byte)lfg.Kiosk.DistributionMask & 15) == 3) ? SecurityLevel.Governed : (((byte)lfg.Kiosk.DistributionMask & 15) == 1) ? SecurityLevel.Secure : (((byte)lfg.Kiosk.DistributionMask & 15) == 2) ? SecurityLevel.Unescorted : (((byte)lfg.Kiosk.DistributionMask & 15) == 4) ? SecurityLevel.Escort : (((byte)lfg.Kiosk.DistributionMask & 15) == 8) ? SecurityLevel.Visitor : SecurityLevel.Deny,
                            Description = lfg.Kiosk == null ? string.Empty : lfg.Kiosk.Description
                        })
                    )
                    .SelectMany(line => line // Join items with their sub-items
                        // sub-items are specified by filtering the outer collection--and including null as a comparison
                        // to pull in root items as well
                        .GroupJoin(line, item => item.ParentKey, subItem => subItem.UniqueKey, (item, subItems) => new { item, subItems }))
                    // now flatten back into a single collection and filter based on whether or not a kiosk item has any
                    // unselected sub-items
                    .SelectMany(q => from i in new[] { q.item }
                                     let subItems = q.subItems.Where(s => i.UniqueKey != s.UniqueKey || i.UniqueKey != s.ParentKey)
                                     where !subItems.Any(s => s.ParentKey == null) || subItems.Any() &&
                                         i.Site == subItems.First().Site && i.Controller == subItems.First().Controller
                                     select new AccessLevelGroupAvailableItem
                                     {
                                         GroupNo = i.GroupNo,
                                         FloorNo = i.FloorNo,
                                         KioskNo = i.KioskNo,
                                         Location = i.Location,
                                         Site = i.Site,
                                         Controller = i.Controller,
                                         DoorId = i.DoorId,
                                         PackedAddress = i.PackedAddress,
                                         UniqueKey = i.UniqueKey,
                                         DoorKey = i.DoorKey,
                                         IsDed = i.IsDed,
                                         FloorGroupID = i.FloorGroupID,
                                         ParentKey = subItems.Any(s => s.ParentKey == null) ? null : i.ParentKey,
                                         Name = i.Name,
                                         SecurityLevel = i.SecurityLevel,
                                         Description = i.Description,
                                     });
                // Everything above is deferred, and this call is the point where the query runs.
                var result = await items.ToArrayAsync();

                // An item is kept when it has no parent, an empty parent, or a parent key that
                // appears among the returned items, so entries that point at an absent parent are
                // dropped.
                foreach (var item in result)
                {
                    // make sure we only include valid, existing ParentKey if one is specified
                    if (item.ParentKey is null || result.Any(x => x.UniqueKey == item.ParentKey) || item.ParentKey == Guid.Empty)
                    {
                        // When IsDed is null the item matches neither branch and is left out of
                        // the list.
                        if (item.IsDed == true)
                        {
                            // The address is Site.Controller.DoorId; for example, site 1,
                            // controller 2 and door 7 give "1.2.7".
                            list.Add(new AccessLevelGroupItem
                            {
                                Type = "Kiosk",
                                Address = $"{item.Site}.{item.Controller}.{item.DoorId}",
                                Description = item.Description,
                                UniqueKey = item.UniqueKey,
                                ParentKey = item.ParentKey,
                                SecurityLevel = item.SecurityLevel
                            });
                        }
                        else if (item.IsDed == false)
                        {
                            // The address is GroupNo.FloorNo; for example, group 3 and floor 12
                            // give "3.12".
                            list.Add(new AccessLevelGroupItem
                            {
                                Type = "ELEVE",
                                Address = $"{item.GroupNo}.{item.FloorNo}",
                                Description = item.Description,
                                UniqueKey = item.UniqueKey,
                                ParentKey = item.ParentKey,
                                SecurityLevel = item.SecurityLevel
                            });
                        }
                    }
                }

                // An empty result gives an empty sequence rather than null.
                return list.AsEnumerable();
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Builds level rows for one batch of keys and saves them. Kiosks whose UniqueKey is in the
        /// batch become IsDed rows, with a null UniqueKey read as an empty GUID. Qualifying floor
        /// groups become non-IsDed rows. Both kinds carry DistributionMask cast to byte as their
        /// ControllerHardwareType.
        /// </summary>
        private async Task linkDoorsToAccessLevelGroups(Guid[] doorKeys, Flex.EntityFrameworkCore.AccessLevelGroup link)
        {
            SiMethodEnter();
            try
            {
                var doorLevel = await _dbContext.TKEKiosk
                    .Where(item => doorKeys.Contains(item.UniqueKey.GetValueOrDefault()))
                    .Select(item => new TKELevelFloorGroup
                    {
                        DoorId = item.DoorId,
                        KioskId = item.KioskNo,
                        FloorNo = item.FloorNo,
                        GroupNo = item.GroupNo,
                        PackedAddress = item.PackedAddress,
                        IsDed = true,
                        ControllerHardwareType = (byte)item.DistributionMask,
                        Site = item.Site,
                        Controller = item.Controller,
                    })
                    .ToArrayAsync();

                // Floor groups are linked only when they are root groups (no parent) and at least
                // one requested child floor group points at them.
                var elevLevel = await _dbContext.TKEFloorGroup
                    .Where(item => doorKeys.Contains(item.UniqueKey))
                    .Where(item => item.FloorGroupKey == null)
                    .Where(item => _dbContext.TKEFloorGroup.Where(fg => doorKeys.Contains(fg.UniqueKey)).Select(fg => (Guid?)fg.UniqueKey)
                        .Intersect(_dbContext.TKEFloorGroup.Where(fg => fg.FloorGroupKey != null).Where(fg => doorKeys.Contains(fg.FloorGroupKey.Value)).Select(fg => fg.FloorGroupKey))
                        .Contains(item.UniqueKey))
                    .Select(item => new TKELevelFloorGroup
                    {
                        DoorId = item.DoorId,
                        FloorNo = item.FloorNo,
                        GroupNo = item.GroupNo,
                        PackedAddress = item.PackedAddress,
                        IsDed = false,
                        ControllerHardwareType = (byte)item.DistributionMask,
                        Site = item.Site,
                        Controller = item.Controller,
                        Location = item.Location,
                    })
                    .ToArrayAsync();

                // Appends this batch's kiosk rows followed by its floor rows to the link's
                // floor-group collection.
                link.TKELevelFloorGroup = (link.TKELevelFloorGroup ?? new List<TKELevelFloorGroup>()).Concat(doorLevel).Concat(elevLevel).ToList();

                // Saves everything the shared context is tracking, which happens once per batch.
                await _dbContext.SaveChangesAsync();
            }
            finally
            {
                SiMethodExit();
            }
        }

        #region helpers
        /// <summary>
        /// Awaits each task before starting the next. This keeps only one operation running on the
        /// shared DbContext, which EF Core does not allow to run concurrently. Results come back in
        /// source order, and an empty source gives an empty array.
        /// </summary>
        private static async Task<TResult[]> runInSequence<TSource, TResult>(IEnumerable<TSource> sources, Func<TSource, Task<TResult>> run)
        {
            var results = new List<TResult>();
            foreach (var source in sources)
            {
                results.Add(await run(source));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Sets SevRequested on every given entry by property name and then saves once. An entry
        /// whose entity has no property of that name makes EF Core throw. An empty array still
        /// triggers a save.
        /// </summary>
        private async Task updateSevRequestBitInAffectedHardware(EntityEntry[] entries)
        {
            foreach (var entry in entries)
            {
                entry.Property("SevRequested").CurrentValue = true;
            }

            await _dbContext.SaveChangesAsync();
        }

        public class ElevatorAccessLevelGroupItem
        {
            public string Type { get; set; }
            public string Address { get; set; }
            public string Description { get; set; }
            public Guid UniqueKey { get; set; }
            public Guid? ParentKey { get; set; }
            public Guid FloorGroupId { get; set; }
            public string Name { get; set; }
            public bool IsDed { get; set; }
        }

        /// <summary>
        /// Loads a group within the approved scopes and, when a mask other than None is given, also
        /// requires the caller to be authorized for that mask. If either check fails, it returns
        /// null.
        /// </summary>
        private async Task<AccessLevelGroup> GetAccessLevelGroupByKey(Guid uniqueKey, SecurityLevelMask securityLevelMask)
        {
            SiMethodEnter();
            try
            {
                // The request is reached through null-conditional access here, but the fallback on
                // the next line reads _httpContext.User directly.
                Guid[] approvedScopes = GetApprovedScopes(_authorizationRepository, _httpContext?.Request?.Host.Host);
                // When no approved scopes come back, the lookup falls back to the caller's
                // "userScope" claim. That claim must be present, or this line throws.
                var accesslevelgroup = await _dbContext.GetAccessLevelGroupByKeyAsync(uniqueKey, approvedScopes ?? new Guid[] { _httpContext.User.FindFirst("userScope").Value.ToGuid() }, true);
                if (accesslevelgroup is null ||
                    (securityLevelMask != SecurityLevelMask.None &&
                    !_authorizationRepository.Authorize(_httpContext.User, accesslevelgroup.AccessLevelGroupID, AppObjectTypeEnum.AccessLevelGroup, securityLevelMask)))
                {
                    return null;
                }

                return accesslevelgroup;
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Returns the AccessLevelID of every level line whose kiosk or floor group key is among
        /// the given keys and whose kiosk is IsDed. The IDs are not made distinct, so one ID can
        /// appear more than once.
        /// </summary>
        private async Task<IEnumerable<int>> GetAccessLevelIdsByKeysAsync(IEnumerable<Guid> accesslevelkeys)
        {
            SiMethodEnter();
            try
            {
                IQueryable<int> accesslevelids =
                    from line in _dbContext.TKELevelFloorGroup
                    where (accesslevelkeys.Contains(line.Kiosk.UniqueKey ?? Guid.Empty) || accesslevelkeys.Contains(line.FloorGroup.UniqueKey)) && line.Kiosk.IsDed == true
                    select line.AccessLevelID;

                return await accesslevelids.ToListAsync();
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// select hardware in the access level group
        /// </summary>
        /// <param name="items">items selected</param>
        /// <returns></returns>
        private AccessLevelGroupRightsMask getAccessLevelGroupHardwareMask(IEnumerable<AccessLevelGroupAddItem> items)
        {
            // Runs one existence query at once. If any requested item's ParentKey equals a floor
            // group's key, the result is TKEMask. An empty item list therefore gives Unknown.
            SiMethodEnter();
            try
            {
                // Any item whose parent is a floor group makes the whole group a TKE group.
                // Otherwise the mask is Unknown.
                if (_dbContext.TKEFloorGroup.Any(i => items.Select(key => key.ParentKey).Contains(i.UniqueKey)))
                {
                    return AccessLevelGroupRightsMask.TKEMask;
                }
                else
                {
                    return AccessLevelGroupRightsMask.Unknown;
                }
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Get access level groups by key and apply filtering options
        /// </summary>
        /// <param name="getAccessLevelGroupOption"></param>
        /// <param name="accessLevelGroupOptions"></param>
        /// <returns></returns>
        public async Task<IEnumerable<AccessLevelGroup>> GetAccesslevelGroupByKeys(FilteringOptions getAccessLevelGroupOption, Guid precedenceFormKey = new Guid(), IEnumerable<AccessLevelGroupItem> accessLevelGroupOptions = null)
        {
            // Without options, only SelectAll can return anything, so every other option returns
            // an empty array before any logging starts.
            if (accessLevelGroupOptions == null && getAccessLevelGroupOption != FilteringOptions.SelectAll)
            {
                // This early return happens before SiMethodEnter, so no enter or exit is logged
                // for it.
                return new AccessLevelGroup[0];
            }
            SiMethodEnter();
            try
            {
                // For the two filter options, the option actually used comes from
                // AllAccessLevelGroupHasAccessLevelGroupItemsChecking, so a requested filter may
                // end up as another case.
                FilteringOptions filteringOption =
                    getAccessLevelGroupOption == FilteringOptions.FilterForSelected || getAccessLevelGroupOption == FilteringOptions.FilterForAvailable ?
                    await AllAccessLevelGroupHasAccessLevelGroupItemsChecking(accessLevelGroupOptions) :
                    getAccessLevelGroupOption;

                switch (filteringOption)
                {
                    // Finds the level IDs linked to the option keys and loads the groups with
                    // those IDs.
                    case FilteringOptions.FilterForSelected:
                        {
                            var accessLevelIds = await GetAccessLevelIdsByKeysAsync(accessLevelGroupOptions.Select(a => a.UniqueKey));
                            var getAccessLevelGroupsFromELIIDs = await _dbContext.GetAccessLevelGroupFromIDListAsync(accessLevelIds);
                            return getAccessLevelGroupsFromELIIDs.ToAccessLevelGroups(_mapper);

                        }
                    // Builds groups from GetItems, with true passed to the conversion.
                    case FilteringOptions.FilterForAvailable:
                        {
                            var items = await GetItems();
                            return items.ToAccessLevelGroups(_mapper, true);
                        }
                    // SelectAll, and any option that the check above turns into something else,
                    // returns every group in the list.
                    default:
                        var accessLevelGroups = await _dbContext.GetAccessLevelGroupListAsync();
                        return accessLevelGroups.ToAccessLevelGroups(_mapper);
                }
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Loads groups by key, drops null results, and applies the rights check only when a mask
        /// other than None is given.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroup>> GetAccesslevelGroupByKeys(IEnumerable<Guid> keys, SecurityLevelMask securityLevelMask = SecurityLevelMask.None)
        {
            // An empty key set is rejected with 500. More than 10000 keys is rejected with 404.
            if (keys == null || !keys.Any())
                throw new FlexCoreException(500, "No keys specified.");

            // Count runs over the keys again; for example, 10001 keys are rejected with 404 and
            // 10000 keys are accepted.
            if (keys.Count() > 10000)
                throw new FlexCoreException(404, "Only 10000 specified keys are acceptable.");

            SiMethodEnter();
            try
            {
                var result = new List<AccessLevelGroup>();
                // Each group that passes is mapped to the data object before it is added to the
                // result.
                foreach (var accessLevelGroup in await _dbContext.GetAccessLevelGroupByKeyArrayAsync(keys))
                {
                    if (accessLevelGroup is not null &&
                        (securityLevelMask == SecurityLevelMask.None ||
                        _authorizationRepository.Authorize(_httpContext.User, accessLevelGroup.AccessLevelGroupID, AppObjectTypeEnum.AccessLevelGroup, securityLevelMask)))
                    {
                        result.Add(_mapper.Map<AccessLevelGroup>(accessLevelGroup));
                    }
                }

                return result.AsEnumerable();
            }
            finally
            {
                SiMethodExit();
            }
        }

        #endregion

        /// <summary>
        /// Returns only the available items whose keys were requested. Of those, it keeps items
        /// whose parent is a root floor group, and items whose key is the door key of a kiosk not
        /// marked deleted. A null group returns null.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> PopulateValidItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
        {
            if (accessLevelGroup is null)
            {
                return null;
            }
            IEnumerable<AccessLevelGroupItem> addItems =
                from i in await GetItems()
                where items.Select(keys => keys.UniqueKey).Contains(i.UniqueKey)
                select i;
            // Keeps items whose parent is a root floor group, or whose key is the door key of a
            // kiosk that has not been deleted.
            addItems = addItems.Where(item => _dbContext.TKEFloorGroup.Any(i => item.ParentKey.HasValue && i.UniqueKey == item.ParentKey && i.FloorGroupKey == null) || _dbContext.TKEKiosk.Any(k => k.DoorKey == item.UniqueKey && k.DeletedBit == false));
            // The returned sequence is lazy, so its two existence queries run per item only when
            // the caller enumerates it. _dbContext must still be usable at that point.
            return addItems;
        }

        /// <summary>
        /// Returns the group's current items without a rights mask; a null group gives null.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> PopulateAddedItems(AccessLevelGroup accessLevelGroup)
        {
            if (accessLevelGroup is null)
            {
                return null;
            }
            return await GetAccessLevelGroupItems(accessLevelGroup);
        }

        /// <summary>
        /// Builds the junction entries to remove for each requested item. It takes at most one
        /// kiosk line per item, the one with the lowest AccessLevelID, and gives it the group's key
        /// as parent. It takes every matching floor-group line, and each gets the floor group's
        /// parent, or the line's DoorKey when there is none. The removal uses no selection list.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> RemoveAccessLevelGroupItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
        {
            SiMethodEnter();
            try
            {
                IEnumerable<AccessLevelGroupItem> itemsToRemove = items.SelectMany(x => _dbContext.TKELevelFloorGroup
                    .Where(item => item.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
                    .Join(_dbContext.TKEKiosk,
                        lfa => lfa.DoorKey,
                        t => t.UniqueKey,
                        (lfa, t) => new { lfa, t })
                    .Where(lft => lft.t.UniqueKey == x.UniqueKey)
                    .OrderBy(item => item.lfa.AccessLevelID)
                    .Select((item,
                        rank) => new AccessLevelGroupItem
                        {
                            UniqueKey = item.t.UniqueKey ?? Guid.Empty,
                            ParentKey = (rank == 0 ? accessLevelGroup.UniqueKey : (Guid?)null)
                        })
                    .Where(item => item.UniqueKey != Guid.Empty)
                    .Take(1));
                IEnumerable<AccessLevelGroupItem> floorGroupItemsToRemove = items.SelectMany(x => _dbContext.TKELevelFloorGroup
                    .Where(item => item.AccessLevelGroupID == accessLevelGroup.AccessLevelGroupID)
                    .Join(_dbContext.TKEFloorGroup,
                        lfa => lfa.FloorGroupKey,
                        t => t.UniqueKey,
                        (lfa, t) => new { lfa, t })
                    .Where(lft => lft.t.UniqueKey == x.UniqueKey)
                    .OrderBy(item => item.lfa.AccessLevelID)
                    .Select((item,
                        rank) => new AccessLevelGroupItem
                        {
                            UniqueKey = item.t.UniqueKey,
                            ParentKey = (item.t.FloorGroupKey ?? item.lfa.DoorKey)
                        }));
                // The mask is recomputed from the requested items and set on the caller's group
                // before the removal runs.
                accessLevelGroup.Hardware = getAccessLevelGroupHardwareMask(items);
                // Both sequences are still deferred, so their queries run per requested item when
                // the removal enumerates them.
                IEnumerable<AccessLevelGroupItem> removeItems = itemsToRemove.Concat(floorGroupItemsToRemove);
                // Only this group's key is queued for automated transactions, and that happens
                // before the junction is changed.
                InitializeAccessLevelGroupAutomatedTransactions(new[] { accessLevelGroup.UniqueKey });

                // The removal's result is returned directly, rather than reading the group's items
                // again.
                return await accessLevelGroup.RemoveAccessLevelGroupJunction(_dbContext, removeItems, null);
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Links every group to the role IDs through AddAccessLevelGroupsByAdGroup, which returns
        /// group IDs as strings. For each returned ID with active entries, the matching kiosks are
        /// relinked in batches of 5000, transactions are queued and the tenant updates are flagged.
        /// </summary>
        public async Task AssignAllAccessLevelGroupToADGroup(string name, string scope, ICollection<int> roleIds)
        {
            SiMethodEnter();
            try
            {
                // SelectAll skips the null-options early return, so every group is passed on.
                IEnumerable<AccessLevelGroup> allAccessLevelGroups = await GetAccesslevelGroupByKeys(FilteringOptions.SelectAll);
                LinkAccessLevelGroupToADGroupItem linkAccessLevelGroupToADGroupItem = new LinkAccessLevelGroupToADGroupItem
                {
                    Name = name,
                    Scope = scope
                };
                foreach (string accessLevelGroup in await linkAccessLevelGroupToADGroupItem.AddAccessLevelGroupsByAdGroup(_dbContext, scope, roleIds, _mapper, allAccessLevelGroups.ToList<object>()))
                {
                    var activeUniqueKeys =
                        from x in await _dbContext.GetActiveAccessLevelGroups()
                        where x.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup)
                        select x.AccessLevelGroupKey;
                    if (activeUniqueKeys.SelectMany(x => _dbContext.TKELevelFloorGroup
                        .Where(i => i.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup))
                        .Where(i => i.Kiosk.DeletedBit == false)
                        .Select(i => new AccessLevelGroupAddItem
                        {
                            UniqueKey = (bool)i.IsDed ? i.DoorKey : (Guid)i.FloorGroupKey,
                            ParentKey = (i.IsDed == true) ? (Guid)i.DoorKey : ((Guid?)null)
                        })) is not null)
                    {
                        // The group entity is fetched once per returned ID, and all batches for
                        // that ID add rows to it.
                        Flex.EntityFrameworkCore.AccessLevelGroup link = await _dbContext.AccessLevelGroup.FirstOrDefaultAsync(item => item.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup));
                        // Every kiosk row is loaded into memory first. Only then are the rows kept
                        // whose UniqueKey appears in activeUniqueKeys.
                        Guid[] doorKeys =
                            (from item in await _dbContext.TKEKiosk.ToListAsync()
                             where activeUniqueKeys.Contains((Guid?)item.UniqueKey)
                             select item.UniqueKey).ToArray();
                        // Example: 7000 kiosks run as batches of 5000 and 2000.
                        while (doorKeys.Length != 0)
                        {
                            Guid[] currentKeys = doorKeys.Take(5000).ToArray();
                            await linkDoorsToAccessLevelGroups(currentKeys, link);
                            doorKeys = doorKeys.Skip(5000).ToArray();
                        }
                        InitializeAccessLevelGroupAutomatedTransactions(activeUniqueKeys.Select(uniqueKee => uniqueKee.Key));
                        // Tenant door-order updates run first, and then the entries they return
                        // are flagged and saved.
                        await updateSevRequestBitInAffectedHardware(await Task.WhenAll(_dbContext.UpdateDoorOrderTenant(_dbContext)));
                    }
                }
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Links the groups found for the selected items to the role IDs. For each linked group
        /// that also appears in the selection's level IDs, it re-adds the group's current doors in
        /// batches of 5000, then queues transactions and tenant updates.
        /// </summary>
        public async Task AssignAccessLevelGroupToADGroup(string name, string scope, ICollection<int> roleIds, IEnumerable<AccessLevelGroupItem> accessLevelGroupOptions, Guid precedenceFormKey = new Guid())
        {
            SiMethodEnter();
            try
            {
                // A null result from the lookup becomes an empty sequence, so the junction list
                // below is never built from null.
                IEnumerable<AccessLevelGroup> accessLevelGroupByFilterKeys = await GetAccesslevelGroupByKeys(FilteringOptions.FilterForSelected, new Guid(), accessLevelGroupOptions) ?? Enumerable.Empty<AccessLevelGroup>();
                // These level IDs decide, further down, which linked groups have their doors
                // re-added.
                IEnumerable<int> accessLevelIds = await GetAccessLevelIdsByKeysAsync(accessLevelGroupOptions.Select(a => a.UniqueKey));
                // Every junction uses only the first role ID, so roleIds must hold at least one
                // entry or ElementAt throws.
                LinkAccessLevelGroupToADGroupItem linkAccessLevelGroupToADGroupItem = new LinkAccessLevelGroupToADGroupItem
                {
                    Name = name,
                    Scope = scope,
                    LinkedAccessLevelGroupAdJunction = accessLevelGroupByFilterKeys.Select(adGroup => new LinkedAccessLevelGroupAdJunction
                    {
                        AdRoleId = roleIds.ElementAt(0),
                        AccessLevelGroupId = Convert.ToInt32(adGroup.AccessLevelGroupID),
                        AccessLevelGroupKey = (Guid?)adGroup.AccessLevelGroupKey,
                        Scope = scope
                    }).ToList()
                };
                foreach (string accessLevelGroup in await linkAccessLevelGroupToADGroupItem.AddAccessLevelGroupsByAdGroup(_dbContext, scope, roleIds, _mapper, accessLevelGroupByFilterKeys.ToList<object>()))
                {
                    // Deferred query: each line gives its floor group's key when the left join
                    // finds one and the line's DoorKey otherwise, and only lines whose kiosk is
                    // not marked deleted are included.
                    IEnumerable<Guid?> doorKeys =
                        from line in _dbContext.TKELevelFloorGroup
                        where line.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup) && line.Kiosk.DeletedBit == false
                        join lineGroup in _dbContext.TKEFloorGroup
                        on line.FloorGroupKey equals lineGroup.UniqueKey into lineGroups
                        from left in lineGroups.DefaultIfEmpty()
                        select (Guid?)left.UniqueKey ?? line.DoorKey;
                    // Linked groups that do not come from the selection are left without door
                    // updates.
                    if (accessLevelIds.Contains(Convert.ToInt32(accessLevelGroup)))
                    {
                        // A non-IsDed line becomes its floor group's key with that group's parent.
                        // An IsDed line becomes its door key with no parent. The casts throw when
                        // IsDed, DoorKey or the joined floor group is null.
                        IEnumerable<AccessLevelGroupAddItem> doors = await _dbContext.TKELevelFloorGroup
                            .Where(i => i.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup))
                            .Where(i => i.Kiosk.DeletedBit == false)
                            .GroupJoin(_dbContext.TKEFloorGroup,
                                lfa => lfa.FloorGroupKey,
                                t => t.UniqueKey,
                                (lfa, t) => new { lfa, t })
                                    .SelectMany(a1 => a1.t.DefaultIfEmpty(),
                                        (a1,
                                            t2) => new AccessLevelGroupAddItem
                                            {
                                                UniqueKey = (!(bool)a1.lfa.IsDed) ? (Guid)t2.UniqueKey : (Guid)a1.lfa.DoorKey,
                                                ParentKey = (!(bool)a1.lfa.IsDed) ? (Guid?)t2.FloorGroupKey : ((Guid?)null)
                                            })
                            .ToArrayAsync();
                        // Doors are sent in batches of 5000. The group entity is fetched again for
                        // each batch.
                        while (doors.Count() != 0)  //in chunks of 5000  
                        {
                            // The group entity is fetched again with a synchronous query for each
                            // batch before AddOrUpdateAccessLevelGroup runs.
                            IEnumerable<AccessLevelGroupAddItem> currentDoors = doors.Take(5000);
                            _ = await AddOrUpdateAccessLevelGroup(_dbContext.AccessLevelGroup.FirstOrDefault(i => i.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup)), currentDoors);
                            doors = doors.Skip(5000);
                        }
                        // Deferred, so the group key is read when
                        // InitializeTransactionsAndTenantUpdates enumerates it.
                        IEnumerable<Guid?> accessLevelGroupKeys =
                            from item in _dbContext.AccessLevelGroup
                            where item.AccessLevelGroupID == Convert.ToInt32(accessLevelGroup)
                            select item.AccessLevelGroupKey;
                        await InitializeTransactionsAndTenantUpdates(doorKeys, accessLevelGroupKeys);
                    }
                }
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// Builds Deny junctions for every group ID returned by UpdateAccessLevelGroups when it is
        /// given SecurityLevelMask.All. Apart from that call, nothing here awaits or saves.
        /// </summary>
        public async Task UnassignAllAccessLevelGroupToADGroup(string name, string scope, ICollection<int> roleIds)
        {
            SiMethodEnter();
            try
            {
                LinkAccessLevelGroupToADGroupItem linkAccessLevelGroupToADGroupItem = new LinkAccessLevelGroupToADGroupItem()
                {
                    Name = name,
                    Scope = scope
                };
                // The list is created before the loop so that Add works even when no IDs come
                // back.
                linkAccessLevelGroupToADGroupItem.LinkedAccessLevelGroupAdJunction = new List<LinkedAccessLevelGroupAdJunction>();
                // Each returned ID becomes a Deny junction with no rights for the first role ID.
                // These junctions are only added to the in-memory item here.
                foreach (int num in linkAccessLevelGroupToADGroupItem.UpdateAccessLevelGroups(_dbContext, roleIds, scope, SecurityLevelMask.All))
                {
                    LinkedAccessLevelGroupAdJunction accessLevelGroupAdJunction = new LinkedAccessLevelGroupAdJunction()
                    {
                        AdRoleId = roleIds.ElementAt(0),
                        AccessLevelGroupId = Convert.ToInt32(num),
                        Scope = scope,
                        Access = Access.Deny,
                        SecurityLevelMask = SecurityLevelMask.None
                    };
                    linkAccessLevelGroupToADGroupItem.LinkedAccessLevelGroupAdJunction.Add(accessLevelGroupAdJunction);
                }
            }
            finally
            {
                SiMethodExit();
            }
        }

        /// <summary>
        /// For each group ID returned by UpdateAccessLevelGroups, this adds a Deny junction
        /// carrying the group's key. When that ID is also among the selection's level IDs, it
        /// queues transactions and tenant updates for the group's doors.
        /// </summary>
        public async Task UnAssignSelectedAccessLevelGroupToADGroup(string name, string scope, ICollection<int> roleIds, IEnumerable<AccessLevelGroupItem> accessLevelGroupOptions, Guid precedenceFormKey = new Guid())
        {
            SiMethodEnter();
            try
            {
                // The selection's level IDs decide which returned groups get transactions and
                // tenant updates.
                IEnumerable<int> accessLevelIds = await GetAccessLevelIdsByKeysAsync(accessLevelGroupOptions.Select(a => a.UniqueKey));
                LinkAccessLevelGroupToADGroupItem linkAccessLevelGroupToADGroupItem = new LinkAccessLevelGroupToADGroupItem()
                {
                    Name = name,
                    Scope = scope,
                    LinkedAccessLevelGroupAdJunction = new List<LinkedAccessLevelGroupAdJunction>()
                };
                // This call passes no mask, unlike the unassign-all path, which passes
                // SecurityLevelMask.All.
                foreach (int num in linkAccessLevelGroupToADGroupItem.UpdateAccessLevelGroups(_dbContext, roleIds, scope))
                {
                    LinkedAccessLevelGroupAdJunction accessLevelGroupAdJunction = new LinkedAccessLevelGroupAdJunction()
                    {
                        AdRoleId = roleIds.ElementAt(0),
                        AccessLevelGroupId = Convert.ToInt32(num),
                        AccessLevelGroupKey = _dbContext.AccessLevelGroup.Where(item => item.AccessLevelGroupID == num).Select(item => item.AccessLevelGroupKey).FirstOrDefault(),
                        Scope = scope,
                        Access = Access.Deny,
                        SecurityLevelMask = SecurityLevelMask.None
                    };
                    linkAccessLevelGroupToADGroupItem.LinkedAccessLevelGroupAdJunction.Add(accessLevelGroupAdJunction);
                    if (accessLevelIds.Contains(Convert.ToInt32(num)))
                    {
                        // The same deferred door-key query as in the assign path: the floor group
                        // key when one is joined, otherwise the line's DoorKey.
                        IEnumerable<Guid?> doorKeys =
                            from line in _dbContext.TKELevelFloorGroup
                            where line.AccessLevelGroupID == Convert.ToInt32(num) && line.Kiosk.DeletedBit == false
                            join lineGroup in _dbContext.TKEFloorGroup
                            on line.FloorGroupKey equals lineGroup.UniqueKey into lineGroups
                            from left in lineGroups.DefaultIfEmpty()
                            select (Guid?)left.UniqueKey ?? line.DoorKey;
                        // Only the key of this junction's group is passed, so each ID queues its
                        // own transactions and updates.
                        await InitializeTransactionsAndTenantUpdates(doorKeys, new List<Guid?> { accessLevelGroupAdJunction.AccessLevelGroupKey });
                    }
                }
            }
            finally
            {
                SiMethodExit();
            }
        }
    }
}
