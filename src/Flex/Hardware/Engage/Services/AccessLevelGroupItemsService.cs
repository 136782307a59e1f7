/*
 * Keeps the door rows of an access level group's hardware level in step with operator requests,
 * and queues matching messages for the hardware side. A group is resolved through its
 * AccessLevelGroups link, found by GroupID and by SrcSystem equal to Globals.SourceSystem. That
 * link leads to the EngageLevels row whose ID is the link's SSPAccessLevel, and that level's
 * UniqueKey keys its EngageLevelsDoors rows. Doors are marked CanAssign false when the operator
 * lacks the hardware right for their security level or when filtering excludes them, and the
 * writing methods skip such doors. Writes are saved through the shared context first; then a
 * message is enqueued on the managed MQTT client and the audit is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.Common.License;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Engage.Commands;
using Flex.Hardware.Services.Abstractions;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Flex.Common.Validation;
using FluentValidation;
using Flex.Hardware.Engage.Extensions;
using Humanizer;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Flex.Privileges.Enumerators;
using Flex.Mqtt;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet;
using Z.EntityFramework.Plus;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Engage.Services
{
    /// <summary>
    /// Encompasses operations for managing Engage doors within an access level group via API service
    /// </summary>
    public class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        /// <summary>
        /// Logger used for method tracking, debug dumps of queried rows and warnings about doors
        /// the operator cannot change.
        /// </summary>
        private readonly ISession _logger;
        /// <summary>
        /// Indexed by a required right to test the current operator's permission; it also supplies
        /// the operator's username and own security level.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;
        /// <summary>
        /// Supplies the filtering options and the list of allowed items, which can block doors
        /// beyond the rights checks.
        /// </summary>
        private readonly IFiltering _filtering;
        /// <summary>
        /// Database context shared by all methods; changes tracked during one call are written by
        /// that call's SaveChangesAsync, and HasChanges decides whether an edit or add did
        /// anything.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Root audit; the item operations record into a child created from it, while Delete passes
        /// this root to the remove download.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Managed MQTT client; the download helpers only enqueue messages on it and do not wait
        /// for delivery.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Creates a new instance of <see cref="AccessLevelGroupItemsService"/>
        /// </summary>
        public AccessLevelGroupItemsService(ISession<AccessLevelGroupItemsService> logger, DraravanFusionModel context, IOperatorRightsStore operatorRights, IFiltering filtering, IFlexAudit audit, IManagedMqttClient client)
        {
            _logger = logger;
            _context = context;
            _operatorRights = operatorRights;
            _filtering = filtering;
            _audit = audit;
            _client = client;
        }

        /// <summary>
        /// Same source system value used to select link rows by SrcSystem in every method below.
        /// </summary>
        public int Order => Globals.SourceSystem;

        /// <summary>
        /// Throws ArgumentNullException on a null license; otherwise returns true only when the
        /// DoorsEngageIP entry exists and reads true, so a missing entry disables the service.
        /// </summary>
        public bool LicenseCheck(DRARAVANFusion license)
        {
            if (license == null)
            {
                throw new ArgumentNullException(nameof(license));
            }

            var check = license["DoorsEngageIP"];
            return check != null && check.AsBool;
        }

        /// <summary>
        /// Returns the doors among the given keys that the operator may not assign. Keys with no
        /// door row drop out of the query and so are never reported.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
        {
            using (_logger.TrackMethod())
            {
                // Copied to an array once so the key list can go into the query as a Contains
                // filter.
                var doorKeys = items.ToArray();
                var records = await _context.EngageDoors
                    .Where(p => doorKeys.Contains(p.UniqueKey))
                    .Select(p => new AccessLevelGroupItem
                    {
                        Address = $"{p.Site}.G{p.GatewayID}.D{p.DoorId}",
                        Description = p.Description,
                        UniqueKey = p.UniqueKey,
                        SecurityLevel = (SecurityLevel)p.SecLevel,
                        CanAssign = true,
                    })
                    .ToArrayAsync();

                // Every projected record starts with CanAssign true, so this lazy filter still
                // covers all records when the loop runs.
                var securityItems = records
                    .Where(p => p.CanAssign == true);
                foreach (var item in securityItems)
                {
                    // Combines full hardware rights with the door's own security level; the
                    // operator must hold that right for the door to stay assignable.
                    var required =
                        UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, item.SecurityLevel);
                    if (!_operatorRights[required].HasPermission())
                    {
                        item.CanAssign = false;
                    }
                }

                // Filtering applies when the Operator flag is set, or when tenants are both
                // enabled and filtering; otherwise only the rights check counts.
                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
                {
                    var allowedItems = await _filtering.AllowedItemsAsync();
                    foreach (var item in records)
                    {
                        // A door is blocked when no allowed item has either its key or its
                        // ParentKey.
                        if (allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                        {
                            item.CanAssign = false;
                        }
                    }
                }

                // Keeps only the records that the checks above turned false; the Where runs lazily
                // over the finished array.
                return records.Where(p => p.CanAssign != true);
            }
        }


        /// <summary>
        /// The doors of the group's Engage level, each with its time schedule. Doors the operator
        /// may not assign, for lack of rights or through filtering, are marked so. A group without
        /// an Engage link or level has no Engage doors.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(AccessLevelGroup accessLevelGroup)
        {
            using (_logger.TrackMethod())
            {
                // Read with AsNoTracking because this method only reads; the link is matched by
                // group and source system.
                var link = await _context.AccessLevelGroups
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);
                // A missing link short-circuits to null, so a missing link and a missing level
                // both end in the empty result below.
                var level = link == null ? null : await _context.EngageLevels.AsNoTracking().FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
                if (level == null)
                {
                    return Array.Empty<AccessLevelGroupItem>();
                }

                // Joins the level's door rows to doors by DoorReference and DeviceReference, so a
                // level row with no matching door is dropped. The schedule is the first one with
                // the door's TimeScheduleSet and a TimeSchedule1 equal to the row's TimeZoneId;
                // without one, both schedule fields stay null.
                var records = await (from l in _context.EngageLevelsDoors
                                     join d in _context.EngageDoors on l.DoorReference equals d.DeviceReference
                                     where l.LevelKey == level.UniqueKey
                                     let t = _context.TimeSchedules.FirstOrDefault(t => t.TimeScheduleSet == d.TimeScheduleSet && t.TimeSchedule1 == l.TimeZoneId)
                                     select new AccessLevelGroupItem
                                     {
                                         // The address is built inside the query from the door's
                                         // site, gateway and door numbers.
                                         Address = $"{d.Site}.G{d.GatewayID}.D{d.DoorId}",
                                         Type = Globals.DoorType,
                                         Description = d.Description,
                                         UniqueKey = d.UniqueKey,
                                         SecurityLevel = (SecurityLevel)d.SecLevel,
                                         CanAssign = true,
                                         TimeScheduleKey = t == null ? null : t.UniqueKey,
                                         TimeScheduleDescription = t == null ? null : t.Description
                                     })
                    .AsNoTracking()
                    .ToArrayAsync();

                foreach (var item in records)
                {
                    // Same per-door rights check as in CannotAssign; a failure only marks the
                    // door, which stays in the result.
                    var required = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, item.SecurityLevel);
                    if (!_operatorRights[required].HasPermission())
                    {
                        item.CanAssign = false;
                    }
                }

                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
                {
                    var allowedItems = await _filtering.AllowedItemsAsync();
                    // Unlike CannotAssign, only the door's own key is compared here, not a parent
                    // key.
                    foreach (var item in records.Where(p => allowedItems.All(s => s.UniqueKey != p.UniqueKey)))
                    {
                        item.CanAssign = false;
                    }
                }

                // Blocked doors are returned as well, with CanAssign false, so callers see the
                // whole level.
                return records;
            }
        }

        /// <summary>
        /// Changes the time schedule of doors already in the group's level and returns the doors it
        /// handled. It never adds door rows, and it throws when the link or the level is missing.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> EditItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
        {
            using (_logger.TrackMethod())
            {
                // Child audit recording an Update in the access level area; it collects the
                // changed doors and is saved by the download helper.
                var audit = _audit.CreateChild();
                audit.Area = AuditArea.AccessLevel;
                audit.Action = AuditAction.Update;

                // Materialised once because the items are read twice: once for the key list and
                // once for the join below.
                var supportedItems = items
                    .ToArray();
                var supportedKeys = supportedItems
                    .Select(p => p.UniqueKey)
                    .ToArray();

                // Reads only the door columns the mapping needs, limited to the requested keys;
                // requested keys with no door row drop out here.
                var doors = await _context.EngageDoors
                    .AsNoTracking()
                    .Select(p => new
                    {
                        p.Site,
                        p.GatewayID,
                        p.DoorId,
                        p.DeviceReference,
                        p.SecLevel,
                        p.TimeScheduleSet,
                        p.UniqueKey,
                        p.Description,
                    })
                    .Where(p => supportedKeys.Contains(p.UniqueKey))
                    .ToArrayAsync();

                _logger.LogEnumerable(Level.Debug, "Supported Items", doors);
                // With no matching doors the method returns before any check, so the group's
                // security level is not tested and nothing throws.
                if (!doors.Any())
                {
                    return Array.Empty<AccessLevelGroupItem>();
                }

                // All schedules are read through a query cache under a fixed key shared with
                // AddItems, with a three second sliding expiry, so back-to-back calls reuse one
                // read.
                var timeSchedules = await _context.TimeSchedules
                    .AsNoTracking()
                    .Select(p => new { p.TimeScheduleSet, p.TimeSchedule1, p.UniqueKey, p.Description })
                    .FromCacheAsync(new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)), "AccessLevelGroupItemsServiceTimeSchedules");
                var schedules = timeSchedules.ToArray();
                // Keyed by set and schedule number; ToDictionary throws ArgumentException if two
                // schedules share the same pair.
                var dictSchedules = schedules
                    .ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1), p => p);

                // Inner-joins requests to doors by key, then left-joins schedules by the requested
                // TimeScheduleKey, and falls back to schedule number 1 when none matches. The
                // matched schedule's number is paired with the door's own set, so a requested
                // schedule in set 5 with number 3 on a door of set 2 becomes (2, 3). DistinctBy
                // keeps the first row per door, so duplicate requests for one door count once.
                var mapping = supportedItems
                    .Join(doors, i => i.UniqueKey, d => d.UniqueKey, (i, d) => new { i, d })
                    .GroupJoin(schedules, p => p.i.TimeScheduleKey, t => t?.UniqueKey, (d, tOuter) => new { d, tOuter })
                    .SelectMany(p => p.tOuter.DefaultIfEmpty(), (p, t) => new MapItem(
                        p.d.d?.Site ?? 0,
                        p.d.d?.GatewayID ?? 0,
                        p.d.d?.DoorId ?? 0,
                        p.d.d?.DeviceReference,
                        p.d.d?.UniqueKey ?? Guid.Empty,
                        p.d.d?.TimeScheduleSet ?? 1,
                        t?.TimeSchedule1 ?? 1,
                        (SecurityLevel)(p.d.d?.SecLevel ?? 0),
                        p.d.d?.Description))
                    .DistinctBy(p => p.UniqueKey)
                    .ToArray();

                foreach (var item in mapping)
                {
                    // Marks doors whose security level needs rights the operator lacks; they are
                    // skipped later with a warning.
                    var required = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, item.SecurityLevel);
                    if (!_operatorRights[required].HasPermission())
                    {
                        item.CanAssign = false;
                    }
                }

                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                // Same filtering rule as in GetItems: only the door's own key is checked against
                // the allowed items.
                if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
                {
                    var allowedItems = await _filtering.AllowedItemsAsync();
                    foreach (var item in mapping)
                    {
                        if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                        {
                            item.CanAssign = false;
                        }
                    }
                }

                // The group's rights mask carries the group's security level and its default time
                // schedule.
                var rights = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

                // Group-level check: without the right for the group's own security level the
                // whole call fails, before any row is changed.
                var security = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, rights.Security);
                if (!_operatorRights[security].HasPermission())
                {
                    throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");
                }

                // An edit requires an existing link; unlike AddItems, this method does not create
                // one.
                var link = await _context.AccessLevelGroups
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);
                if (link == null)
                {
                    throw new Exception(
                        $"Unable to locate access level group record [{accessLevelGroup.UniqueKey}]. Record must already exist.");
                }

                // Read without AsNoTracking, but nothing on the level is changed here.
                var level = await _context.EngageLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
                if (level == null)
                {
                    throw new Exception($"Unable to locate access level record [{link.SSPAccessLevel}]. Record must already exist.");
                }

                // Tracked rows of this level for the mapped doors, so the TimeZoneId changes below
                // are written by the save.
                var accessLevels = await _context.EngageLevelsDoors
                    .Where(p => mapping.Select(m => m.DeviceReference).Contains(p.DoorReference) && p.LevelKey == level.UniqueKey)
                    .ToListAsync();
                var downloads = new List<string>();

                var result = new List<AccessLevelGroupItem>();
                foreach (var item in mapping)
                {
                    // Doors that fail the rights or filtering checks are left as they are and are
                    // missing from the result.
                    if (!item.CanAssign)
                    {
                        _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                        continue;
                    }

                    // A door not yet in the level is skipped; adding it is the work of AddItems.
                    var access = accessLevels.FirstOrDefault(p => p.DoorReference == item.DeviceReference);
                    if (access == null)
                    {
                        _logger.LogVerbose($"Unable to locate AxisLevelDoor record for {Globals.DoorType} [{item.UniqueKey}]");
                        continue;
                    }

                    // Looks up the schedule by the door's set and the chosen number. The indexer
                    // throws KeyNotFoundException when that pair is not among the cached
                    // schedules; for example, a door of set 2 that falls back to number 1 needs a
                    // schedule (2, 1).
                    var timeScheduleId = item.TimeScheduleId ?? rights.DefaultTimeSchedule;
                    var schedule = dictSchedules[(item.TimeScheduleSet, timeScheduleId)];

                    // The audit entry, the download and the result entry are added for every door
                    // in the level, even when its schedule does not change.
                    audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
                    downloads.Add(item.DeviceReference);
                    result.Add(new AccessLevelGroupItem
                    {
                        Address = item.Address,
                        Type = Globals.DoorType,
                        UniqueKey = item.UniqueKey,
                        Description = item.Description,
                        TimeScheduleDescription = schedule.Description,
                        TimeScheduleKey = schedule.UniqueKey,
                    });

                    // Assigned only on a real change, so unchanged doors leave no tracked
                    // modification.
                    if (access.TimeZoneId != timeScheduleId)
                    {
                        access.TimeZoneId = timeScheduleId;
                    }
                }

                // When nothing tracked changed there is nothing to save, so the collected result
                // and downloads are dropped and an empty list is returned.
                if (!_context.HasChanges())
                {
                    return Array.Empty<AccessLevelGroupItem>();
                }

                // Saved before the download is queued, so the message follows stored rows; if
                // queuing then fails, the rows stay saved.
                await _context.SaveChangesAsync();
                if (downloads.Any())
                {
                    // Queues one download for the level's UniqueKey with every handled door
                    // reference, then saves the child audit.
                    await DownloadAccessLevel(audit, level.UniqueKey, downloads);
                }

                return result;
            }
        }

        /// <summary>
        /// Adds the requested doors to the group's level, creating the link and the level when they
        /// are missing, and returns only the doors newly added.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force)
        {
            using (_logger.TrackMethod())
            {
                var audit = _audit.CreateChild();
                audit.Area = AuditArea.AccessLevel;
                // Child audit recording an Add; it is saved with the download after the rows are
                // written.
                audit.Action = AuditAction.Add;

                var supportedItems = items
                    .ToArray();
                var supportedKeys = supportedItems
                    .Select(p => p.UniqueKey)
                    .ToArray();

                var doors = await _context.EngageDoors
                    .AsNoTracking()
                    .Select(p => new
                    {
                        p.Site,
                        p.GatewayID,
                        p.DoorId,
                        p.DeviceReference,
                        p.SecLevel,
                        p.TimeScheduleSet,
                        p.UniqueKey,
                        p.Description,
                    })
                    .Where(p => supportedKeys.Contains(p.UniqueKey))
                    .ToArrayAsync();

                _logger.LogEnumerable(Level.Debug, "Supported Items", doors);
                // Returns before the group checks, and before any link or level is created, when
                // none of the keys are doors.
                if (!doors.Any())
                {
                    return Array.Empty<AccessLevelGroupItem>();
                }

                var timeSchedules = await _context.TimeSchedules
                    .AsNoTracking()
                    .Select(p => new { p.TimeScheduleSet, p.TimeSchedule1, p.UniqueKey, p.Description })
                    .FromCacheAsync(new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(3)), "AccessLevelGroupItemsServiceTimeSchedules");
                var schedules = timeSchedules.ToArray();
                var dictSchedules = schedules
                    .ToDictionary(p => (p.TimeScheduleSet, p.TimeSchedule1), p => p);

                // Same mapping as in EditItems: a missing schedule falls back to number 1 paired
                // with the door's set, and one row is kept per door.
                var mapping = supportedItems
                    .Join(doors, i => i.UniqueKey, d => d.UniqueKey, (i, d) => new { i, d })
                    .GroupJoin(schedules, p => p.i.TimeScheduleKey, t => t?.UniqueKey, (d, tOuter) => new { d, tOuter })
                    .SelectMany(p => p.tOuter.DefaultIfEmpty(), (p, t) => new MapItem(
                        p.d.d?.Site ?? 0,
                        p.d.d?.GatewayID ?? 0,
                        p.d.d?.DoorId ?? 0,
                        p.d.d?.DeviceReference,
                        p.d.d?.UniqueKey ?? Guid.Empty,
                        p.d.d?.TimeScheduleSet ?? 1,
                        t?.TimeSchedule1 ?? 1,
                        (SecurityLevel)(p.d.d?.SecLevel ?? 0),
                        p.d.d?.Description))
                    .DistinctBy(p => p.UniqueKey)
                    .ToArray();

                foreach (var item in mapping)
                {
                    var required = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, item.SecurityLevel);
                    if (!_operatorRights[required].HasPermission())
                    {
                        item.CanAssign = false;
                    }
                }

                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
                {
                    var allowedItems = await _filtering.AllowedItemsAsync();
                    foreach (var item in mapping)
                    {
                        if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                        {
                            item.CanAssign = false;
                        }
                    }
                }

                var rights = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

                var security = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, rights.Security);
                // As in EditItems, the operator must hold the right for the group's security
                // level, or the call throws before anything is created.
                if (!_operatorRights[security].HasPermission())
                {
                    throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");
                }

                var link = await _context.AccessLevelGroups
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);
                // With no link yet, a new one is created that points at the first free level
                // number.
                if (link == null)
                {
                    var usedLevels = await _context.EngageLevels
                        .Select(p => p.ID)
                        .ToArrayAsync();
                    // Picks the lowest number in Globals.AccessLevelRange not used by any level;
                    // for example, used IDs 1, 2 and 4 in a range starting at 1 give 3. Min throws
                    // InvalidOperationException when every number is taken.
                    var min = Globals.AccessLevelRange.Except(usedLevels).Min();
                    // Only GroupID, SrcSystem, SSPAccessLevel and a new UniqueKey carry values;
                    // the other numbers are zero.
                    link = new Flex.EntityFrameworkCore.AccessLevelGroup
                    {
                        AccessLevelID = 0,
                        GroupID = accessLevelGroup.GroupId,
                        Site = 0,
                        SSP = 0,
                        SSPAccessLevel = min,
                        SrcSystem = Globals.SourceSystem,
                        UniqueKey = Guid.NewGuid()
                    };
                    // The link is only tracked here; it reaches the database with the next save.
                    await _context.AccessLevelGroups.AddAsync(link);
                }

                // For a link just created this finds nothing, because its number was chosen from
                // unused IDs, so a level is created as well.
                var level = await _context.EngageLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
                if (level == null)
                {
                    // The new level takes the group's description and the default date for both
                    // validity bounds.
                    level = new EngageLevel
                    {
                        ID = link.SSPAccessLevel,
                        Description = accessLevelGroup.Description,
                        ValidFrom = Flex.Common.Globals.DefaultDateTime,
                        ValidTo = Flex.Common.Globals.DefaultDateTime,
                    };
                    await _context.EngageLevels.AddAsync(level);
                    // Saved now, so that the level's UniqueKey, which keys its door rows and the
                    // download, is the one the database gives it.
                    await _context.SaveChangesAsync();
                }

                // Door rows are keyed by the level's UniqueKey, as EditItems and DeleteItems match them.
                var accessLevels = await _context.EngageLevelsDoors
                    .Where(p => p.LevelKey == level.UniqueKey)
                    .Select(p => p.DoorReference)
                    .ToListAsync();
                var downloads = new List<string>();
                var result = new List<AccessLevelGroupItem>();

                // Doors already in the level are passed over silently and do not appear in the
                // result.
                foreach (var item in mapping.Where(p => !accessLevels.Contains(p.DeviceReference)))
                {
                    // Blocked doors are logged with the operator's name and left out.
                    if (!item.CanAssign)
                    {
                        _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot assign [{item.Address} - {item.UniqueKey}]");
                        continue;
                    }

                    // Chooses the schedule number as in EditItems; the dictionary lookup throws if
                    // the door's set has no schedule with that number.
                    var timeScheduleId = item.TimeScheduleId ?? rights.DefaultTimeSchedule;
                    var time = dictSchedules[(item.TimeScheduleSet, timeScheduleId)];

                    audit.AddHardwareItem(Globals.DoorType, item.UniqueKey);
                    downloads.Add(item.DeviceReference);
                    result.Add(new AccessLevelGroupItem
                    {
                        Address = item.Address,
                        Type = Globals.DoorType,
                        UniqueKey = item.UniqueKey,
                        Description = item.Description,
                        TimeScheduleDescription = time.Description,
                        TimeScheduleKey = time.UniqueKey,
                    });

                    // New door row in the level, keyed by the level's UniqueKey and holding the
                    // chosen schedule number.
                    await _context.EngageLevelsDoors.AddAsync(new EngageLevelsDoor
                    {
                        LevelKey = level.UniqueKey,
                        DoorReference = item.DeviceReference,
                        TimeZoneId = timeScheduleId
                    });
                }

                // Nothing more is saved or queued when every door was skipped.
                if (!_context.HasChanges())
                {
                    // A link or level created above was already saved, so it stays even when this
                    // empty list is returned.
                    return Array.Empty<AccessLevelGroupItem>();
                }

                // Writes the new door rows before the download is queued.
                await _context.SaveChangesAsync();
                if (downloads.Any())
                {
                    // Sends the same download message as EditItems, listing only the newly added
                    // doors.
                    await DownloadAccessLevel(audit, level.UniqueKey, downloads);
                }

                return result;
            }
        }

        /// <summary>
        /// Removes every door row from each level linked to the group and queues one remove message
        /// per level. Unlike the item methods it makes no rights or filtering check, and the link
        /// and level rows themselves stay.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> Delete(AccessLevelGroup accessLevelGroup)
        {
            using (_logger.TrackMethod())
            {
                // Reads every link for the group and source system; each one is cleared in turn.
                var links = await _context.AccessLevelGroups
                    .AsNoTracking()
                    .Where(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem)
                    .ToArrayAsync();

                // A group with no link is an error here, while DeleteItems returns an empty list
                // in that case.
                if (!links.Any())
                {
                    throw new Exception($"Unable to locate access level group record [{accessLevelGroup.UniqueKey}]. Record must already exist.");
                }

                var mapped = new List<AccessLevelGroupItem>();
                foreach (var link in links)
                {
                    // A missing level throws; levels handled in earlier passes are already saved
                    // and queued by then.
                    var level = await _context.EngageLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
                    if (level == null)
                    {
                        throw new Exception($"Unable to locate access level record [{link.SSPAccessLevel}]. Record must already exist.");
                    }

                    var doors = await _context.EngageLevelsDoors
                        .Where(p => p.LevelKey == level.UniqueKey)
                        .ToListAsync();
                    var downloads = new List<string>();

                    foreach (var door in doors)
                    {
                        // Only the door reference is known here, so it fills Description; Address
                        // and UniqueKey stay unset.
                        mapped.Add(new AccessLevelGroupItem
                        {
                            Type = Globals.DoorType,
                            Description = door.DoorReference
                        });

                        _context.EngageLevelsDoors.Remove(door);
                        downloads.Add(door.DoorReference);
                    }

                    // Levels with no door rows cause neither a save nor a message.
                    if (doors.Any())
                    {
                        await _context.SaveChangesAsync();
                        // Uses the root audit rather than a child, so the message carries the
                        // root's CorrelationId and the root audit is the one saved.
                        await DownloadRemoveAccessLevel(_audit, level.UniqueKey, downloads);
                    }
                }

                return mapped;
            }
        }

        /// <summary>
        /// Removes the requested doors from the group's level and returns the ones removed. A
        /// missing link or level returns an empty list instead of throwing, and doors not in the
        /// level are skipped.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items)
        {
            using (_logger.TrackMethod())
            {
                var audit = _audit.CreateChild();
                audit.Area = AuditArea.AccessLevel;
                audit.Action = AuditAction.Remove;

                // Projects doors into ItemsToDelete records, which start assignable and are then
                // checked in the same way as in the other methods.
                var supportedItems = await _context.EngageDoors
                    .Where(p => items.Contains(p.UniqueKey))
                    .Select(p => new ItemsToDelete(
                        p.Site,
                        p.GatewayID,
                        p.DoorId,
                        p.DeviceReference,
                        p.UniqueKey,
                        p.Description,
                        (SecurityLevel)p.SecLevel))
                    .ToArrayAsync();
                _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);

                foreach (var item in supportedItems)
                {
                    var required = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, item.SecurityLevel);
                    if (!_operatorRights[required].HasPermission())
                    {
                        item.CanAssign = false;
                    }
                }

                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
                {
                    var allowedItems = await _filtering.AllowedItemsAsync();
                    foreach (var item in supportedItems)
                    {
                        if (allowedItems.All(p => p.UniqueKey != item.UniqueKey))
                        {
                            item.CanAssign = false;
                        }
                    }
                }

                var rights = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

                var security = UserRights.HardwareFull.ToSecurityLevel(SecurityGroup.Hardware, rights.Security);
                // The group's security level is checked after the per-door checks but before any
                // row is removed; without the right, the call throws.
                if (!_operatorRights[security].HasPermission())
                {
                    throw new Exception($"Operator can not make any changes to the access level group due to its security level [{security}]");
                }

                // A tracked read, unlike the other link lookups; no change is made to the link.
                var link = await _context.AccessLevelGroups
                    .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem);
                if (link == null)
                {
                    _logger.LogDebug($"AccessLevelGroup link does not exist for Engage access level. [SiteId: {accessLevelGroup.GroupId}]");
                    return Array.Empty<AccessLevelGroupItem>();
                }

                var level = await _context.EngageLevels.FirstOrDefaultAsync(p => p.ID == link.SSPAccessLevel);
                if (level == null)
                {
                    _logger.LogDebug($"EngageLevel link does not exist for. [Id: {link.SSPAccessLevel}]");
                    return Array.Empty<AccessLevelGroupItem>();
                }

                var accessLevels = await _context.EngageLevelsDoors
                    .Where(p => p.LevelKey == level.UniqueKey).ToListAsync();
                var downloads = new List<string>();
                var result = new List<AccessLevelGroupItem>();

                foreach (var item in supportedItems)
                {
                    // Records without a key are skipped, which also guards the Value access below.
                    if (item.UniqueKey == null)
                    {
                        continue;
                    }

                    if (!item.CanAssign)
                    {
                        _logger.LogWarning($"Operator [{_operatorRights.Username}] cannot remove [{item.Address} - {item.UniqueKey}]");
                        continue;
                    }

                    // Matches by door reference; a door outside this level is logged and skipped.
                    var access = accessLevels.FirstOrDefault(p => p.DoorReference == item.DoorReference);
                    if (access == null)
                    {
                        _logger.LogDebug($"Access level has already been removed or didn't exist for [DoorId: {item.DoorId}] [AccessLevelId: {link.AccessLevelID}]");
                        continue;
                    }

                    audit.AddHardwareItem(Globals.DoorType, item.UniqueKey.Value);
                    downloads.Add(item.DoorReference);

                    // Removes the tracked row; the result entry carries the door's address and
                    // key.
                    _context.EngageLevelsDoors.Remove(access);
                    result.Add(new AccessLevelGroupItem()
                    {
                        Address = item.Address,
                        Description = item.Description,
                        Type = Globals.DoorType,
                        UniqueKey = item.UniqueKey.GetValueOrDefault()
                    });

                    // Saved inside the loop, one door at a time, so an error part way through
                    // leaves earlier removals saved while the remove message below is not queued.
                    await _context.SaveChangesAsync();
                }

                // One remove message covers every door removed in this call.
                if (downloads.Any())
                {
                    await DownloadRemoveAccessLevel(audit, level.UniqueKey, downloads);
                }

                return result;
            }
        }

        /// <summary>
        /// Checks requested time schedules. Each item without a TimeScheduleKey yields an error,
        /// and an item yields an Info failure with code TimeScheduleSync when its door has
        /// differing schedule keys among all items' supported keys.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
        {
            using (_logger.TrackMethod())
            {
                // Keeps items that have a schedule and whose own supported entries include their
                // door and all name that same schedule; items whose own entries disagree never
                // reach the sync check.
                var supportedItems = items
                    .Where(p => p.TimeScheduleKey.HasValue)
                    .Where(p => p.SupportedTimeScheduleKeys.Any() && p.TimeScheduleKey.HasValue)
                    .Where(p => p.TimeScheduleKey.HasValue && p.SupportedTimeScheduleKeys.Any(s => s?.DoorKey == p.UniqueKey))
                    .Where(p => p.TimeScheduleKey.HasValue && p.SupportedTimeScheduleKeys.Where(s => s?.DoorKey == p.UniqueKey).All(s => s?.TimeScheduleKey == p.TimeScheduleKey))
                    .ToList();


                // Gathers the supported keys of all items, grouped by door key, so another item's
                // entries for the same door count too.
                var grouping = items
                    .SelectMany(p => p.SupportedTimeScheduleKeys)
                    .GroupBy(p => p.DoorKey, p => p.TimeScheduleKey)
                    .ToArray();

                // map[key] yields the groupings of the door's schedule keys.
                var map = grouping.ToLookup(p => p.Key, p => p);

                var failures = new List<ValidationFailure>();
                foreach (var item in items)
                {
                    // This error carries only the message, with no property name or error code.
                    if (!item.TimeScheduleKey.HasValue)
                    {
                        failures.Add(new ValidationFailure
                        {
                            Severity = Severity.Error,
                            ErrorMessage = "Time schedule must be provided"
                        });
                        continue;
                    }

                    // Items outside the supported list produce no failure at all.
                    if (!supportedItems.Any(s => s.UniqueKey == item.UniqueKey))
                    {
                        continue;
                    }

                    // True when any schedule key listed for this door differs from the item's own.
                    // For example, item A asks door D for K1 with its own entry (D, K1) while item
                    // B lists (D, K2); K2 differs, so A is flagged.
                    var needsSync = map[item.UniqueKey].SelectMany(p => p).Any(p => p != item.TimeScheduleKey);
                    if (!needsSync)
                    {
                        continue;
                    }

                    var message = $"Do you wish to sync {Globals.DoorType.Pluralize()}?".AsError();
                    // Joins, with commas, the addresses of the supported requests for this door,
                    // to serve as the message's reason.
                    var dependencies = supportedItems
                        .Where(s => s.UniqueKey == item.UniqueKey)
                        .GroupBy(s => s.UniqueKey)
                        .Select(s => string.Join(", ", s.Select(p => p.Address)));
                    message = message.AsReason(string.Join(Environment.NewLine, dependencies));

                    // The item's schedule key travels in FormattedMessageArguments together with
                    // the TimeScheduleSync code.
                    failures.Add(new ValidationFailure
                    {
                        FormattedMessageArguments = item.TimeScheduleKey,
                        Severity = Severity.Info,
                        ErrorMessage = message,
                        ErrorCode = "TimeScheduleSync"
                    });
                }

                return failures;
            }
        }


        /// <summary>
        /// Holds one requested door together with its chosen schedule number; TimeScheduleSet and
        /// TimeScheduleId together key the schedule dictionary.
        /// </summary>
        private record MapItem(int Site,
            int GatewayId,
            int DoorId,
            string DeviceReference,
            Guid UniqueKey,
            int TimeScheduleSet,
            int? TimeScheduleId,
            SecurityLevel SecurityLevel,
            string Description)
        {
            /// <summary>
            /// Starts true; the rights and filtering checks only ever set it to false.
            /// </summary>
            public bool CanAssign { get; set; } = true;

            /// <summary>
            /// Address in the same site, gateway and door form as the queries use; for example,
            /// Site 3, GatewayId 12 and DoorId 4 give "3.G12.D4".
            /// </summary>
            public string Address => $"{Site}.G{GatewayId}.D{DoorId}";
        }

        /// <summary>
        /// Lists every door, with CanAssign set by one security check and by filtering; blocked
        /// doors are still returned.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
        {
            var mapped = await _context.EngageDoors
                .AsNoTracking()
                .Select(p => new AccessLevelGroupAvailableItem
                {
                    Address = p.Site + ".G" + p.GatewayID + ".D" + p.DoorId,
                    AuxFunction = 0,
                    UniqueKey = p.UniqueKey,
                    SecurityLevel = (SecurityLevel)p.SecLevel,
                    Description = p.Description,
                    Type = Globals.DoorType,
                    CanAssign = true
                })
                .ToListAsync();
            _logger.LogEnumerable(Level.Debug, nameof(mapped), mapped);


            var filteringOptions = await _filtering.RetrieveOptionsAsync();
            // When the filtering options hold the default security, the operator's own hardware
            // level is used instead.
            var security = filteringOptions.Security == Globals.DefaultSecurity
                ? _operatorRights.ToSecurityLevel(SecurityGroup.Hardware)
                : filteringOptions.Security;

            // The check uses the single level above, not each door's SecLevel, so every door gets
            // the same outcome.
            foreach (var item in mapped.Where(p => p.CanAssign == true))
            {
                if (!_operatorRights[security].HasPermission())
                {
                    item.CanAssign = false;
                }
            }

            // Lazy: it is evaluated in the filtering loop, after the rights loop, so only doors
            // that are still assignable get filtered.
            var items = mapped
                .Where(p => p.CanAssign == true);
            if (filteringOptions.Operator || filteringOptions is { TenantsEnabled: true, TenantsFiltering: true })
            {
                var allowedItems = await _filtering.AllowedItemsAsync();
                foreach (var item in items)
                {
                    // A door is blocked when no allowed item matches its key or its ParentKey.
                    if (allowedItems.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                    {
                        item.CanAssign = false;
                    }
                }
            }

            // Returns the full list, including doors now marked as not assignable.
            return mapped;
        }

        /// <summary>
        /// Builds an AddAccessLevel message for the level and doors, enqueues it, then saves the
        /// given audit.
        /// </summary>
        private async Task DownloadAddAccessLevel(IFlexAudit audit, int accessLevelId,
            IEnumerable<string> downloads)
        {
            using (_logger.TrackMethod())
            {
                _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
                _logger.LogArray(Level.Debug, nameof(downloads), downloads);

                // Errors from enqueuing or from the audit save are logged and rethrown unchanged.
                try
                {
                    var message = new AddAccessLevel()
                    {
                        Tag = 0,
                        Station = 0,
                        CorrelationId = audit.CorrelationId,
                        DoorReferences = downloads.ToArray(),
                        UniqueKey = accessLevelId,
                    };

                    // The audit is saved only after the message is enqueued, so a failed enqueue
                    // leaves the audit unsaved.
                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", message));
                    await audit.SaveChangesAsync();
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues a DownloadAccessLevel message, used after adds and edits, carrying the level's
        /// UniqueKey, the door references and the audit's CorrelationId.
        /// </summary>
        private async Task DownloadAccessLevel(IFlexAudit audit, int accessLevelId,
            IEnumerable<string> downloads)
        {
            using (_logger.TrackMethod())
            {
                _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
                _logger.LogArray(Level.Debug, nameof(downloads), downloads);

                try
                {
                    var message = new DownloadAccessLevel()
                    {
                        Tag = 0,
                        Station = 0,
                        CorrelationId = audit.CorrelationId,
                        DoorReferences = downloads.ToArray(),
                        UniqueKey = accessLevelId,
                    };

                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", message));
                    await audit.SaveChangesAsync();
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues a RemoveAccessLevel message; downloads may be left out, which gives null door
        /// references in the message.
        /// </summary>
        private async Task DownloadRemoveAccessLevel(IFlexAudit audit, int accessLevelId, IEnumerable<string> downloads = null)
        {
            using (_logger.TrackMethod())
            {
                _logger.LogInt(Level.Debug, nameof(accessLevelId), accessLevelId);
                _logger.LogArray(Level.Debug, nameof(downloads), downloads);

                try
                {
                    var message = new RemoveAccessLevel()
                    {
                        Tag = 0,
                        Station = 0,
                        CorrelationId = audit.CorrelationId,
                        DoorReferences = downloads?.ToArray(),
                        UniqueKey = accessLevelId,
                    };

                    await _client.EnqueueAsync(p => p.SendQueueMessage("engage-system", message));
                    await audit.SaveChangesAsync();
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// A door selected for removal from an access level group
        /// </summary>
        /// <param name="SiteId"></param>
        /// <param name="GatewayId"></param>
        /// <param name="DoorId"></param>
        /// <param name="DoorReference"></param>
        /// <param name="UniqueKey"></param>
        /// <param name="Description"></param>
        /// <param name="SecurityLevel"></param>
        public record ItemsToDelete(
            int? SiteId,
            int? GatewayId,
            int? DoorId,
            string DoorReference,
            Guid? UniqueKey,
            string Description,
            SecurityLevel SecurityLevel)
        {
            /// <summary>
            /// Starts true; DeleteItems sets it to false for doors the operator may not remove.
            /// </summary>
            public bool CanAssign { get; set; } = true;

            /// <summary>
            /// Null parts print as empty text; for example, a null SiteId with GatewayId 12 and
            /// DoorId 4 gives ".G12.D4".
            /// </summary>
            public string Address => $"{SiteId}.G{GatewayId}.D{DoorId}";
        }
    }
}
