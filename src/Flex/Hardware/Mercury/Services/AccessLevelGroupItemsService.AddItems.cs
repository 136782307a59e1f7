/*
 * Adds doors and elevators to an access level group by writing access level rows for each
 * controller that the requested items sit on. Requests are matched to door rows and joined with
 * time schedules and floor groups, then marked unassignable by operator rights and site or tenant
 * filtering. Items are then grouped by site and controller, reusing the group's link to that
 * controller's access level or claiming the highest free level number. Skipped, already assigned
 * or unassignable items add no access level row. New rows are saved first, and only then are the
 * touched controller access levels sent to Download with the audit record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using LinqKit;
using Flex.Audit;
using Flex.Hardware.DataObjects;
using Flex.Common;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using Flex.Privileges.Extensions;
using Z.EntityFramework.Plus;
using DraravanFusionModel = Flex.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Services
{
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        /// <summary>
        /// Adds doors and elevators to the access level group, one packed access level per
        /// controller. Returns only the items queued for download, or an empty array when nothing
        /// matched or nothing changed. The force flag is not read.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup,
            IEnumerable<AccessLevelGroupAddItem> items, bool force)
        {
            using var tracker = this._logger.TrackMethod(Level.Verbose, this, nameof(AddItems));

            // The child audit collects one hardware entry per assigned door or elevator and is
            // passed to Download, so it is only used when something is downloaded.
            var audit = this._audit.CreateChild();

            audit.Area = AuditArea.AccessLevelGroupItem;
            audit.Action = AuditAction.Add;
            var addItems = items.Select(p =>
            {
                var UniqueKey = p.UniqueKey;
                var TimeScheduleKey = p.TimeScheduleKey;

                // The floor group key comes from the item's extra JSON data and is converted from
                // the token to a nullable Guid; it is null when the key is absent.
                Guid? FloorGroupKey = p.AdditionalData.TryGetValue("FloorGroupKey", out var floorGroupKeyToken)
                    ? (Guid?) floorGroupKeyToken
                    : null;

                return (UniqueKey, TimeScheduleKey, FloorGroupKey);
            }).ToArray();

            var doorKeys = addItems.Select(p => p.UniqueKey).ToArray();

            // This array holds null for every item without a floor group; those entries match no
            // floor group key in the query below.
            var floorGroupKeys = addItems.Select(p => p.FloorGroupKey).ToArray();
            
            // Requested keys with no matching door row simply drop out here and never reach the
            // mapping.
            var query =
                from d in this._context.Doors
                where doorKeys.Contains(d.UniqueKey)
                select new
                {
                    // The controller's QtyTimezones is its time schedule set; the mapping below
                    // turns it into ExtendedTimeSchedules.
                    d.Site,
                    Controller = d.SSP,
                    d.DoorID,
                    d.Elevator,
                    d.UniqueKey,
                    d.DistributionMask,
                    ParentKey = d.ControllerRecord.UniqueKey,
                    d.Description,
                    TimeScheduleSet = d.ControllerRecord.QtyTimezones
                };

            var supported = await query.ToArrayAsync();

            this._logger.LogEnumerable(Level.Debug, "Supported Items", supported);

            // Returning before any rights check or database write means that a request with no
            // known doors changes nothing and is not audited.
            if (supported.Any() == false)
            {
                return Array.Empty<AccessLevelGroupItem>();
            }
            
            var cachedTimeScheduleSetQuery =
                from p in this._context.TimeSchedules.AsNoTracking()
                select new
                {
                    p.TimeScheduleSet,
                    p.TimeSchedule1,
                    p.UniqueKey,
                    p.Description
                };

            // Every time schedule is loaded, not just the requested ones, and the result is cached
            // under a fixed tag with a three second sliding expiration, so rapid repeated calls
            // reuse it.
            var cachedTimeScheduleSets = (await cachedTimeScheduleSetQuery
                .FromCacheAsync(
                    new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)), "AccessLevelGroupItemsServiceTimeSchedules"))
                .ToArray();

            // The dictionary is keyed by (set, schedule number) so that a door can later find a
            // schedule's details from its controller's set and a schedule id, not from a key.
            var cachedTimeScheduleItemSet = cachedTimeScheduleSets.ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1));

            var floorGroupQuery =
                from p in this._context.FloorGroups.Where(d => floorGroupKeys.Contains(d.UniqueKey))
                select new
                {
                    p.SSPFloorGroup,
                    p.UniqueKey,
                    p.Description,
                };

            // Only floor groups named by the request are loaded; items without a floor group key
            // find nothing here.
            var cachedFloorGroups = await floorGroupQuery.ToArrayAsync();

            // Keyed by the floor group unique key, since controller floor group numbers repeat
            // across controllers.
            var cachedFloorGroupSet = cachedFloorGroups.ToDictionary(p => p.UniqueKey);

            // Perform a left join with a TimeSchedule record and any potential assigned floor groups
            var mapped =
                from i in addItems
                join d in supported on i.UniqueKey equals d.UniqueKey
                join t in cachedTimeScheduleSets on i.TimeScheduleKey equals t.UniqueKey into g
                from t in g.DefaultIfEmpty()
                join f in cachedFloorGroups on i.FloorGroupKey equals f.UniqueKey into j
                from f in j.DefaultIfEmpty()
                select new MapItem(d.Site, d.Controller, d.DoorID, d.Elevator, d.UniqueKey, d.DistributionMask == 0 ? Guid.Empty : d.ParentKey, d.Description, d.TimeScheduleSet <= 8 ? 0 : 1, t?.TimeScheduleSet ?? d.TimeScheduleSet,
                    t?.TimeSchedule1,
                    t?.UniqueKey ?? Guid.Empty, i.FloorGroupKey??Guid.Empty, f?.SSPFloorGroup);
                
            // If the same door is requested more than once, only the first mapped entry is kept.
            var mappedItems = mapped
                .DistinctBy(p => p.UniqueKey)
                .ToArray();

            // Security check to see if the operator can assign any of the supported items
            foreach (var item in mappedItems)
            {
                // Each item's own security level is checked in addition to the group's; an item
                // without rights stays in the list but is skipped with a warning when rows are
                // written.
                var rights = UserRights.AssignAccessGroup.ToSecurityLevel(securityLevel: item.SecurityLevel);

                if (this._operatorRights[rights].HasPermission() == false)
                {
                    item.CanAssign = false;
                }
            }
            
            // Security check to see if the operator can assign any site, controller, or tenants
            var options = await this._filtering.RetrieveOptionsAsync();

            // Filtering applies only when operator filtering is on, or when tenants are both
            // enabled and filtered; otherwise every item keeps its current CanAssign value.
            if (options.Operator || (options.TenantsEnabled && options.TenantsFiltering))
            {
                var allowed = await this._filtering.AllowedItemsAsync();

                foreach (var item in mappedItems)
                {

                    // An item stays assignable if any allowed entry matches either its own key or
                    // its parent controller's key. Because the parent key was set to Guid.Empty
                    // when the distribution mask is 0, such an item can only be allowed through
                    // its own key.
                    if (allowed.All(p=> p.UniqueKey != item.UniqueKey && p.UniqueKey !=  item.ParentKey))
                    {
                        item.CanAssign = false;
                    }
                }
            }

            // Build a controller table with existing access level counts
            var controllersQuery =
                from p in this._context.Controllers
                select new
                {
                    p.Site,
                    p.Controller1,
                    p.QtyACLevels
                };

            // The key is an anonymous type with the same property names and types as the grouping
            // key below, so the grouping key can be looked up here by value.
            var controllers = await controllersQuery.ToDictionaryAsync(p => new { SiteId = p.Site, ControllerId = p.Controller1 }, p => p.QtyACLevels);

            var rightsMask = (AccessLevelGroupRightsMask) accessLevelGroup.RightsMask;
            
            // The group's own security level from its rights mask must be permitted as well;
            // otherwise the whole call fails before any link or row is added.
            var security = UserRights.AssignAccessGroup.ToSecurityLevel(securityLevel: rightsMask.Security);

            if (this._operatorRights[security].HasPermission() == false)
            {
                throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");
            }
            
            // Load existing links
            var linkQuery =
                from p in this._context.AccessLevelGroups.AsNoTracking()
                where p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem
                select p;
            
            // The existing links tie this group to one access level on each controller; new links
            // are appended to this list as they are created.
            var links = await linkQuery.ToListAsync();

            var results = new List<DownloadItem>();

            var downloadedItems = new List<AccessLevelGroupItem>();

            // Group by controller
            foreach (var group in mappedItems.GroupBy(p => new { SiteId = p.Site, ControllerId = p.Controller }))
            {
                // A controller missing from the controller table is skipped, since its access
                // level limit cannot be checked.
                if (controllers.TryGetValue(group.Key, out var controllerMaxAccessLevels) == false)
                {
                    this._logger.LogDebug(
                        $"Unable to determine controller access limit (SiteId: [{group.Key.SiteId}] ControllerId: [{group.Key.ControllerId}])");
                    continue;
                }

                var accessLevelsQuery =
                    from p in this._context.AccessLevelDescriptions
                    where p.Site == @group.Key.SiteId && p.SSP == @group.Key.ControllerId
                    select p;

                var accessLevels = await accessLevelsQuery.ToListAsync();

                // A full controller is skipped only when this group has no link on it yet; an
                // existing link reuses its access level, so it needs no new slot.
                if (accessLevels.Count >= controllerMaxAccessLevels &&
                    links.Any(p => p.Site == group.Key.SiteId && p.SSP == group.Key.ControllerId) == false)
                {
                    this._logger.LogWarning(
                        $"Controller already has reached its access level limit (SiteId: [{group.Key.SiteId}] ControllerId: [{group.Key.ControllerId}] Limit: [{controllerMaxAccessLevels}])");
                    continue;
                }
                
                var link = links.FirstOrDefault(p => p.Site == group.Key.SiteId && p.SSP == group.Key.ControllerId);
                
                // Check if we have an existing link, if not create one
                if (link == null)
                {
                    // The new level number is the highest one in the global range that this
                    // controller does not use yet; for example, if the two highest numbers are
                    // taken, the third highest is chosen.
                    var accessLevel = new PackedAccessLevel(group.Key.SiteId, group.Key.ControllerId,
                        (Globals.AccessLevelRange.Except(accessLevels.Select(p => p.SSPAccessLevel))).Max());

                    // The packed value is stored as AccessLevelID and its Id as the controller
                    // level number, which ties this link to the access level rows written below.
                    link = new DraravanFusionModel.AccessLevelGroup
                    {
                        AccessLevelID = (int) accessLevel,
                        GroupID = accessLevelGroup.GroupId,
                        Site = group.Key.SiteId,
                        SSP = group.Key.ControllerId,
                        SSPAccessLevel = accessLevel.Id,
                        SrcSystem = Globals.SourceSystem,
                        UniqueKey = Guid.NewGuid()
                    };

                    links.Add(link);

                    await this._context.AccessLevelGroups.AddAsync(link);
                }

                // Grab or build access level
                var accessLevelDescription = accessLevels.FirstOrDefault(p =>
                    p.Site == link.Site && p.SSP == link.SSP &&
                    p.SSPAccessLevel == link.SSPAccessLevel);
                
                // A description for the link's level is created when the controller has none,
                // using the group's description and rights mask.
                if (accessLevelDescription == null)
                {
                    accessLevelDescription = new DraravanFusionModel.AccessLevelDescription
                    {
                        AccessLevelID = link.AccessLevelID.Value,
                        AccessLevelType = 0x1,
                        Activation = Flex.Common.Globals.DefaultDateTime,
                        Deactivation = Flex.Common.Globals.DefaultDateTime,
                        Description = accessLevelGroup.Description,
                        PackedAddress = link.AccessLevelID,
                        Site = link.Site,
                        SSP = link.SSP,
                        SSPAccessLevel = link.SSPAccessLevel,
                        RightsMask = accessLevelGroup.RightsMask
                    };

                    accessLevels.Add(accessLevelDescription);

                    await this._context.AccessLevelDescriptions.AddAsync(accessLevelDescription);
                }
                
                // The doors already on this access level are read so that requesting the same door
                // again adds no second row.
                var accessLevelQuery =
                    from p in this._context.AccessLevels
                    where p.AccessLevelID == link.AccessLevelID.Value
                    select p.DoorID;
                
                var assignedDoors = await accessLevelQuery.ToListAsync();

                // If every requested door is already assigned, no access level rows are added;
                // without a new link or description the change check below then returns an empty
                // result.
                foreach (var item in group.Where(p=>assignedDoors.Contains(p.Door) ==false))
                {
                    if (item.CanAssign == false)
                    {
                        this._logger.LogWarning(
                            $"Operator [{this._operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                        continue;
                    }

                    // A download entry for the link's controller access level is queued for each
                    // item that will be assigned.
                    results.Add(new DownloadItem(link.Site, link.SSP, link.SSPAccessLevel, link.SrcSystem));

                    if (item.IsElevator)
                    {
                        // For elevators the floor group number is stored in the TimeSchedule
                        // column, defaulting to floor group 1 when none was given. The floor
                        // group details are looked up by the item's requested floor group key.
                        var timeschedule = item.FloorGroupId ?? 1;

                        // The lookup uses Guid.Empty when the item had no floor group key, so no
                        // floor group details are found in that case.
                        cachedFloorGroupSet.TryGetValue(item.FloorGroupKey, out var floorGroupInfo);

                        audit.AddHardwareItem(Globals.ElevatorType, item.UniqueKey);

                        downloadedItems.Add(new MercuryAccessLevelGroupItem
                        {
                            Address = item.Address,
                            Type = item.IsElevator ? Globals.ElevatorType : Globals.DoorType,
                            UniqueKey = item.UniqueKey,
                            Description = item.Description,
                            FloorGroupDescription = floorGroupInfo?.Description,
                            FloorGroupKey = floorGroupInfo?.UniqueKey
                        });

                        // The elevator row stores the floor group number in the TimeSchedule
                        // column and has Elevator set to true.
                        await this._context.AccessLevels.AddAsync(new DraravanFusionModel.AccessLevel
                        {
                            AccessLevelID = link.AccessLevelID.Value,
                            DoorID = item.Door,
                            Elevator = true,
                            TimeSchedule = timeschedule,
                            UniqueKey = Guid.NewGuid()
                        });
                    }
                    else
                    {
                        audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);

                        // Doors without a schedule fall back to the group's default time schedule
                        // from its rights mask, in the set of the door's controller. A missing
                        // (set, schedule) pair leaves the schedule details empty.
                        var timeScheduleId = item.TimeScheduleId ?? rightsMask.DefaultTimeSchedule;

                        // If the set and id pair is not cached, the row is still written with the
                        // schedule id, but without schedule details.
                        cachedTimeScheduleItemSet.TryGetValue((item.TimeScheduleSet, timeScheduleId), out var timeScheduleInfo);

                        downloadedItems.Add(new MercuryAccessLevelGroupItem
                        {
                            Address = item.Address,
                            Type = Globals.DoorType,
                            UniqueKey = item.UniqueKey,
                            Description = item.Description,
                            TimeScheduleDescription = timeScheduleInfo?.Description,
                            TimeScheduleKey = timeScheduleInfo?.UniqueKey
                        });

                        await this._context.AccessLevels.AddAsync(new DraravanFusionModel.AccessLevel
                        {
                            AccessLevelID = link.AccessLevelID.Value,
                            DoorID = item.Door,
                            Elevator = false,
                            TimeSchedule = timeScheduleId,
                            UniqueKey = Guid.NewGuid()
                        });
                    }
                }
            }
            
            // When no link, description or access level row was added, nothing is saved or
            // downloaded and an empty result is returned.
            if (this._context.HasChanges() == false)
            {
                return Array.Empty<AccessLevelGroupItem>();
            }

            // The rows are saved before Download is called, so the download works from stored
            // data.
            await this._context.SaveChangesAsync();

            // A save can happen without any download entries, for example when only a link or
            // description was created for items that could not be assigned.
            if (results.Any())
            {
                await this.Download(audit, results);
            }

            // The result lists only the items that were given access level rows, not every
            // requested item.
            return downloadedItems;
        }
    }
}
