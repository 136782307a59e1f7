/*
 * Manages personnel groups, which are Groups rows whose GroupType equals the personnel-group
 * value, through the shared DraravanFusionModel context. It reads, counts, inserts and updates
 * groups, adds and removes membership rows (UserGroups), and manages each group's default access
 * rows (GroupDefaultAccessLevels). Group-wide access changes collect the members' personnel keys
 * and call the cardholder store once per member. Most single-group reads go through
 * FindByUniqueKeyAsync, which also loads the default rows and members. Methods with a try block
 * return a localized, logged error status instead of throwing; the others let exceptions reach the
 * caller.
 */
using AutoMapper;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using LinqKit;
using MediatR;
using Flex.API.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Data.Common;

using System.Linq;
using System.Linq.DynamicLinq;
using AutoMapper.QueryableExtensions;
using System.Threading.Tasks;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.API.Stores
{
    /// <summary>
    /// Personnal groups store.
    /// </summary>
    public partial class CardholderGroupsStore : ICardholderGroupsStore
    {
        /// <summary>
        /// Audit sink; InsertAsync registers the tenant of each group it creates here.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Entity Framework context behind every query and save in this class; entities it tracks
        /// stay tracked between calls on the same instance.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Builds the localized error messages returned in failed StoreResult values, filled from
        /// the operation name, the exception and the call's parameters.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// Logger for input values and caught exceptions; its level is set in the constructor.
        /// </summary>
        private readonly Gurock.SmartInspect.ISession<CardholderGroupsStore> _logger;

        /// <summary>
        /// Maps between Group/Personnel entities and the API data objects; Members also passes its
        /// configuration to translate GroupMember filter and sort strings.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IOperatorRightsStore _operatorRights;
        /// <summary>
        /// Receives the per-person access-level changes that the group-wide Apply and Remove
        /// methods make for each member.
        /// </summary>
        private readonly ICardholderStore _cardholderStore;
        private readonly ICredentialStore _credentialStore;
        private readonly IMediator _mediator;
        /// <summary>
        /// May be null, because the constructor gives the parameter a default of null.
        /// </summary>
        private readonly IAccessLevelRemover _accessRemover;
        /// <summary>
        /// Personnal groups store constructor.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="logger"></param>
        /// <param name="mapper"></param>
        /// <param name="liquidLocalizer"></param>
        public CardholderGroupsStore(Gurock.SmartInspect.ISession<CardholderGroupsStore> logger,
                                     DraravanFusionModel context,
                                     IMapper mapper,
                                     ILiquidStringLocalizer liquidLocalizer,
                                     IOperatorRightsStore operatorRights,
                                     IFlexAudit audit,
                                     ICardholderStore cardholderStore,
                                     ICredentialStore credentialStore,
                                     IMediator mediator,
                                     // Given by the hardware part once it is registered; until then none.
                                     IAccessLevelRemover accessRemover = null
                               )
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            // Sets the level on the injected logger session; the Message-level input logging in
            // the Apply methods uses this same level.
            _logger.Level = Gurock.SmartInspect.Level.Message;
            _liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
            _audit = audit;
            _cardholderStore = cardholderStore;
            _credentialStore = credentialStore;
            _mediator = mediator;
            _accessRemover = accessRemover;
        }



        /// <summary>
        /// Loads every personnel group as tracked entities and maps them in one pass; an empty
        /// table gives an empty list with status Ok.
        /// </summary>
        public async Task<StoreResult<IEnumerable<CardholderGroup>>> GetAllAsync()
        {
            List<CardholderGroup> result = new();

            var personnelGroups = await _context.Groups
               .Where(x => (x.GroupType == (int)e_PersonnelGroupType.Group))
               .ToListAsync();

            result = _mapper.Map<List<CardholderGroup>>(personnelGroups);

            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// The status is Ok even when no personnel group has the key, so the caller must check the
        /// returned value.
        /// </summary>
        public async Task<StoreResult<CardholderGroup>> GetAsync(Guid uniqueKey)
        {
            var cardholderGroup = await FindByUniqueKeyAsync(uniqueKey);
            CardholderGroup result = _mapper.Map<CardholderGroup>(cardholderGroup);
            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// Returns the group's plain access levels, meaning the default rows whose AccessTypeID is
        /// not the access-level-group type. If no personnel group matches the key, the group is
        /// null and reading its default rows throws, because there is no try block.
        /// </summary>
        public async Task<StoreResult<IEnumerable<CredentialAccessLevel>>> DefaultAccessLevelsAsync(Guid uniqueKey)
        {
            var cardholderGroup = await FindByUniqueKeyAsync(uniqueKey);

            var result = _mapper.Map<List<CredentialAccessLevel>>(cardholderGroup.GroupDefaultAccessLevels.Where(x => x.AccessTypeID != (int)e_AccessType.AccessLevelGroup));
            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// Complement of DefaultAccessLevelsAsync: every default row has either the
        /// access-level-group type or another type, so each row is returned by exactly one of the
        /// two methods.
        /// </summary>
        public async Task<StoreResult<IEnumerable<AccessLevelGroup>>> DefaultAccessLevelGroupsAsync(Guid uniqueKey)
        {
            var cardholderGroup = await FindByUniqueKeyAsync(uniqueKey);

            var result = _mapper.Map<List<AccessLevelGroup>>(cardholderGroup.GroupDefaultAccessLevels.Where(x => x.AccessTypeID == (int)e_AccessType.AccessLevelGroup));
            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// Links access-level groups to a personnel group as defaults. Unique keys that match no
        /// access-level group are skipped. An unknown personnel-group key leaves group null, so the
        /// NullReferenceException that follows is caught and returned as UnhandledException.
        /// </summary>
        public async Task<StoreResult<bool>> AddToDefaultAccessLevelGroupsAsync(Guid uniqueKey, params Guid[] accessLevelGroupIds)
        {
            try
            {
                var group = await FindByUniqueKeyAsync(uniqueKey);

                // Resolves the requested unique keys to access-level-group GroupID values. The
                // query is deferred and runs when the loop starts. Each matching access-level
                // group comes back once, so a key given twice does not produce two rows.
                var levels = _context.AccessLevelGroups.AsNoTracking().Where(a => accessLevelGroupIds.Contains(a.UniqueKey)).Select(a => a.GroupID);

                List<GroupDefaultAccessLevel> addGroup = new();

                foreach (var level in levels)
                {
                    // The existence check queries the database without tracking, so a default link
                    // that already exists is skipped rather than inserted twice.
                    if (await _context.GroupDefaultAccessLevels.AsNoTracking().FirstOrDefaultAsync(l =>
                                                            l.GroupID == group.GroupID &&
                                                            l.AccessLevelID == level &&
                                                            l.AccessTypeID == (int)e_AccessType.AccessLevelGroup
                        ) == null)
                    {
                        // AccessLevelID holds the access-level group's GroupID, and the
                        // AccessTypeID value marks it as a group; DefaultAccessLevelGroupsAsync
                        // relies on that marker to select it.
                        addGroup.Add(new()
                        {
                            GroupID = group.GroupID,
                            AccessLevelID = level,
                            AccessTypeID = (int)e_AccessType.AccessLevelGroup
                        });
                    }
                }

                if (addGroup.Count > 0)
                {
                    _context.AddRange(addGroup);
                }
                // Runs even when nothing was added, so a call in which every link already exists
                // still returns Ok.
                await _context.SaveChangesAsync();
                return new(StoreOperationResult.Ok);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it has to be caught first to get its
                // own message key; both cases return DatabaseError, and any other exception
                // returns UnhandledException.
                var message = _liquidLocalizer[Localize.Keys_Exception_SQLException, value => Resources.Common.Operations.TryAddGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_DbException, value => Resources.Common.Operations.TryAddGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_UnhandledException, value => Resources.Common.Operations.TryAddGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.UnhandledException, message);
            }
        }

        /// <summary>
        /// Removes access-level groups from a personnel group's defaults. If no requested link
        /// exists, it returns Ok with true without saving. Otherwise the value is true only if the
        /// save reported affected rows; for example, two keys with one existing link gives one
        /// deleted row and true.
        /// </summary>
        public async Task<StoreResult<bool>> DeleteFromDefaultAccessLevelGroupsAsync(Guid uniqueKey, params Guid[] accessLevelGroupIds)
        {
            try
            {
                var group = await FindByUniqueKeyAsync(uniqueKey);
                var levels = _context.AccessLevelGroups.AsNoTracking().Where(a => accessLevelGroupIds.Contains(a.UniqueKey)).Select(a => a.GroupID);

                List<GroupDefaultAccessLevel> group_access = new();

                foreach (var level in levels)
                {
                    // Loaded with tracking, because RemoveRange can only delete entities the
                    // context tracks.
                    var groupDefaultAccessLevel = await _context.GroupDefaultAccessLevels.FirstOrDefaultAsync(l =>
                                                           l.GroupID == group.GroupID &&
                                                           l.AccessLevelID == level &&
                                                           l.AccessTypeID == (int)e_AccessType.AccessLevelGroup);

                    if (groupDefaultAccessLevel is not null)
                    {
                        group_access.Add(groupDefaultAccessLevel);
                    }
                }

                if (group_access.Count > 0)
                {
                    _context.RemoveRange(group_access);

                    var deleted = await _context.SaveChangesAsync();

                    return new(StoreOperationResult.Ok, deleted > 0);
                }
                return new(StoreOperationResult.Ok, true);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_SQLException, value => Resources.Common.Operations.TryRemoveGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_DbException, value => Resources.Common.Operations.TryRemoveGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_UnhandledException, value => Resources.Common.Operations.TryRemoveGroup_Gp, exception => ex, param => new { uniqueKey = uniqueKey, accessLevelGroupIds = accessLevelGroupIds }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.UnhandledException, message);
            }
        }

        /// <summary>
        /// Counts all personnel groups in the database without tracking them.
        /// </summary>
        public async Task<StoreResult<int>> CountAsync(string? where = null)
        {
            var count = await _context.Groups
               .AsNoTracking()
               .Where(x => x.GroupType == (int)e_PersonnelGroupType.Group)
               .CountAsync();
            return new(StoreOperationResult.Ok, count);
        }

        /// <summary>
        /// Counts the membership rows loaded by FindByUniqueKeyAsync; for example, a group with
        /// three UserGroups rows gives 3, and an unknown key gives 0 through the null-conditional
        /// chain.
        /// </summary>
        public async Task<StoreResult<int>> CountAsync(Guid uniqueKey)
        {
            var cardholderGroup = await FindByUniqueKeyAsync(uniqueKey);
            return new(StoreOperationResult.Ok, cardholderGroup?.UserGroups?.Count ?? 0);
        }

        /// <summary>
        /// Adds people to a personnel group with a single save at the end. An unknown group key
        /// makes First throw, and the exception reaches the caller because there is no try block.
        /// </summary>
        public async Task<StoreResult<IEnumerable<GroupMember>>> AddMembersAsync(Guid groupId, IEnumerable<Guid> personnelIds, bool addDefaultAccessLevels)
        {
            // Deferred LINQ-to-objects sequence over personnelIds. Each enumeration (Count and
            // each foreach) repeats the person lookup per key and builds a new keycard query. A
            // key with no person leaves Person null, and handling that member later throws.
            var addTo = personnelIds.Select(personnelKey => new
            {
                Key = personnelKey,
                Person = _context.Personnels.FirstOrDefault(p => p.UniqueKey == personnelKey)
            })
                    .Select(a => new
                    {
                        a.Key,
                        a.Person,
                        Cards = _context.Keycards.Where(q => q.UserID == a.Person.UserID)
                    });

            var group = _context.Groups.First(p => p.UniqueKey == groupId && p.GroupType == (int)e_PersonnelGroupType.Group);

            List<GroupMember> result = new();

            // Count equals the number of keys given, so an empty list skips all work and the save.
            if (addTo.Count() > 0)//count of personnels
            {

                if (addDefaultAccessLevels)
                {
                    // Both calls reload the group with its includes through FindByUniqueKeyAsync.
                    var defaultAccessLevels = await DefaultAccessLevelsAsync(groupId);
                    var defaultAccessLevelGroups = await DefaultAccessLevelGroupsAsync(groupId);

                    if (defaultAccessLevels.ReturnValue.Count() > 0)
                    {
                        foreach (var newMember in addTo)
                        {
                            foreach (var card in newMember.Cards)
                            {
                                foreach (var defaultLevel in defaultAccessLevels.ReturnValue)
                                {
                                    _context.Attach(card);
                                }
                            }
                        }
                    }
                }

                foreach (var newMember in addTo)
                {
                    foreach (var card in newMember.Cards)
                    {
                        _context.Attach(card);
                    }

                    // The membership check queries the database, not additions still pending in
                    // this call. A personnel key given twice in one call therefore adds two rows.
                    if (!_context.UserGroups.Any(p => p.GroupID == group.GroupID && p.UserID == newMember.Person.UserID))
                    {
                        // A person without a TenantID gets a tenant of 0 on the membership row.
                        _context.UserGroups.Add(new UserGroup { GroupID = group.GroupID, UserID = newMember.Person.UserID, TenantID = newMember.Person.TenantID ?? 0 });
                    }
                }
                int value = await _context.SaveChangesAsync();
            }
            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// Adds one person to several personnel groups. Group keys that match no personnel group
        /// are dropped. An unknown person leaves person null, which throws as soon as a group
        /// matches. The returned value is always null.
        /// </summary>
        public async Task<StoreResult<GroupMember>> AddToGroups(Guid personnelKey, IEnumerable<Guid> groupIds, bool addDefaultAccessLevels)
        {
            var person = await _context.Personnels.FirstOrDefaultAsync(p => p.UniqueKey == personnelKey);

            // ToList runs one group lookup per key before the loop, so the loop works on loaded
            // Group entities.
            var groups = groupIds
            .Select(groupId => new { GroupId = groupId, group = _context.Groups.FirstOrDefault(p => p.UniqueKey == groupId && p.GroupType == (int)e_PersonnelGroupType.Group) })
            .Where(a => a.group is not null).Select(b => b.group).ToList();

            foreach (var addTo in groups)
            {
                var group = addTo;

                // Like AddMembersAsync, this checks the database, not unsaved additions, so a
                // group key repeated in groupIds adds the membership twice.
                var member = _context.UserGroups.FirstOrDefault(p => p.GroupID == group.GroupID && p.UserID == person.UserID);
                if (member == null)
                {
                    _context.UserGroups.Add(new UserGroup { GroupID = group.GroupID, UserID = person.UserID, TenantID = person.TenantID ?? 0 });
                }
            }
            await _context.SaveChangesAsync();
            return new(StoreOperationResult.Ok, (GroupMember)null);
        }

        /// <summary>
        /// Removes the given people from a personnel group. An unknown group key makes First throw
        /// to the caller. Keys of people who are not members remove nothing.
        /// </summary>
        public async Task<StoreResult<IEnumerable<GroupMember>>> RemoveMembersAsync(Guid groupId, IEnumerable<Guid> personnelIds, bool removeDefaultAccessLevels)
        {
            var removeFrom = personnelIds.Select(personnelKey => new
            {
                Key = personnelKey,
                Person = _context.Personnels.FirstOrDefault(p => p.UniqueKey == personnelKey)
            })
                   .Select(a => new
                   {
                       a.Key,
                       a.Person,
                       Cards = _context.Keycards.Where(q => q.UserID == a.Person.UserID)
                   });

            var group = _context.Groups.First(p => p.UniqueKey == groupId && p.GroupType == (int)e_PersonnelGroupType.Group);

            // Materialized list of the UserID values of those given people who are currently
            // members; the delete below matches against it.
            var memberKeycards = _context.UserGroups.Where(p => p.GroupID == group.GroupID && personnelIds.Contains(p.Personnel.UniqueKey))
                                                    .Select(p => p.UserID).ToList();

            List<GroupMember> result = new();

            // Count only counts the keys given, so an empty key list skips the delete and the
            // save.
            if (removeFrom.Count() > 0)//count of personnels
            {
                _context.UserGroups.RemoveRange(_context.UserGroups.Where(p => p.GroupID == group.GroupID && memberKeycards.Contains(p.UserID)));
                int value = await _context.SaveChangesAsync();
            }
            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// Removes one person from the given groups in one delete matched on the groups' unique
        /// keys. An unknown person leaves person null, and building the delete then throws to the
        /// caller. The returned value is null.
        /// </summary>
        public async Task<StoreResult<GroupMember>> RemoveFromGroups(Guid personnelKey, IEnumerable<Guid> groupKeys, bool removeDefaultAccessLevels)
        {
            var person = await _context.Personnels.FirstOrDefaultAsync(p => p.UniqueKey == personnelKey);

            var keys = _context.UserGroups.Where(p => p.Personnel.UniqueKey == personnelKey)
                                                 .Select(p => p.Group.GroupID).ToList();

            List<GroupMember> result = new();

            _context.UserGroups.RemoveRange(_context.UserGroups.Where(p => p.UserID == person.UserID && groupKeys.Contains(p.Group.UniqueKey)));
            int deleted = await _context.SaveChangesAsync();
            return new(StoreOperationResult.Ok, result?.FirstOrDefault() ?? null);
        }

        /// <summary>
        /// Applies the given access levels to every current member through the cardholder store,
        /// one awaited call per member. Inside the try block, an unknown group key makes First
        /// throw InvalidOperationException, which is returned as UnhandledException. Ok comes back
        /// once each per-member call has returned without throwing.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid groupKey, List<Guid> accessLevelKeys)
        {
            _logger.LogGuid(Gurock.SmartInspect.Level.Message, nameof(groupKey), groupKey);
            _logger.LogCollection(Gurock.SmartInspect.Level.Message, nameof(accessLevelKeys), accessLevelKeys);

            try
            {
                var group = _context.Groups.First(p => p.UniqueKey == groupKey && p.GroupType == (int)e_PersonnelGroupType.Group);

                // Deferred query of member personnel keys, without tracking; it runs when the loop
                // below enumerates it.
                var personnelKeys = _context.UserGroups.AsNoTracking().Where(p => p.GroupID == group.GroupID)
                                                    .Select(p => p.Personnel.UniqueKey);

                foreach (var personnel in personnelKeys)
                {
                    await _cardholderStore.ApplyAccessLevelsAsync(personnel, accessLevelKeys);
                }

                return new(StoreOperationResult.Ok, true);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_SQLException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, accessLevels = accessLevelKeys }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_DbException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, accessLevels = accessLevelKeys }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_UnhandledException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, accessLevels = accessLevelKeys }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.UnhandledException, message);
            }
        }

        /// <summary>
        /// Same flow as ApplyAccessLevelsAsync, but each member receives the given doors with one
        /// time schedule id through the cardholder store's precision call.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid groupKey, List<Guid> doorKeys, int timeScheduleId)
        {
            _logger.LogGuid(Gurock.SmartInspect.Level.Message, nameof(groupKey), groupKey);
            _logger.LogCollection(Gurock.SmartInspect.Level.Message, nameof(doorKeys), doorKeys);
            _logger.LogInt(Gurock.SmartInspect.Level.Message, nameof(timeScheduleId), timeScheduleId);

            try
            {
                var group = _context.Groups.First(p => p.UniqueKey == groupKey && p.GroupType == (int)e_PersonnelGroupType.Group);

                var personnelKeys = _context.UserGroups.AsNoTracking().Where(p => p.GroupID == group.GroupID)
                                                    .Select(p => p.Personnel.UniqueKey);

                foreach (var personnel in personnelKeys)
                {
                    await _cardholderStore.ApplyPrecisionAccessLevelsAsync(personnel, doorKeys, timeScheduleId);
                }

                return new(StoreOperationResult.Ok, true);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_SQLException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, doors = doorKeys, timeScheduleId = timeScheduleId }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_DbException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, doors = doorKeys, timeScheduleId = timeScheduleId }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_UnhandledException, operation => Localize.Keys_Operations_AddToDefaultAccessLevels_Gp, exception => ex, param => new { groupKey = groupKey, doors = doorKeys, timeScheduleId = timeScheduleId }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.UnhandledException, message);
            }
        }


        /// <summary>
        /// Clears access levels for every member, one cardholder-store call per member. Matching is
        /// on the group's unique key with no group-type filter. An unknown key finds no members and
        /// still returns Ok with true. There is no try block, so exceptions reach the caller.
        /// </summary>
        public async Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid groupKey)
        {
            // ToListAsync loads all member keys before the loop, so the query is finished before
            // each awaited per-member call starts.
            var personnelKeys = await _context.UserGroups.Where(p => p.Group.UniqueKey == groupKey)
                                            .Select(p => p.Personnel.UniqueKey)
                                            .ToListAsync();
            foreach (var personnel in personnelKeys)
            {
                var result = await _cardholderStore.RemoveAllAccessLevelsAsync(personnel);
            }

            return new(StoreOperationResult.Ok, true);
        }

        /// <summary>
        /// Applies the given access-level groups to every member, using the same member collection
        /// and per-member loop as RemoveAllAccessLevelsAsync.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid groupKey, List<Guid> groupKeys)
        {
            var personnelKeys = await _context.UserGroups.Where(p => p.Group.UniqueKey == groupKey)
                                            .Select(p => p.Personnel.UniqueKey)
                                            .ToListAsync();
            foreach (var personnel in personnelKeys)
            {
                var result = await _cardholderStore.ApplyAccessLevelGroupsAsync(personnel, groupKeys);
            }

            return new(StoreOperationResult.Ok, true);
        }

        /// <summary>
        /// Creates a personnel group. A null argument throws before the try block, so
        /// ArgumentNullException reaches the caller instead of becoming a status.
        /// </summary>
        public async Task<StoreResult<CardholderGroup>> InsertAsync(CardholderGroup cardholderGroup)
        {
            if (cardholderGroup == null)
                throw new ArgumentNullException(nameof(cardholderGroup));

            try
            {
                var record = _mapper.Map<Group>(cardholderGroup);

                // Fixed values every new personnel group gets, whatever the caller sent: the
                // personnel-group type, icon "0", activation at local now, and the default
                // deactivation date.
                record.GroupType = (int)e_PersonnelGroupType.Group;
                record.GroupIcon = "0";
                record.Activation = DateTime.Now;
                record.Deactivation = Globals.DefaultDateTime;

                _context.Groups.Add(record);

                // After the save, the record carries the database-generated values, and the
                // returned object is mapped from the record.
                await _context.SaveChangesAsync();

                var result = _mapper.Map<CardholderGroup>(record);

                _audit.AddTenant(result.TenantId);
                return new(StoreOperationResult.Ok, result);
            }
            catch (DbUpdateException e)
            {
                // DbUpdateException is caught before the general Exception handler, and the
                // message uses the innermost exception's text.
                var error = e.GetBaseException().Message;
                var message = _liquidLocalizer[Localize.Keys_Exception_DbUpdateException, operation => Localize.Keys_Operations_Insert, exception => error, param => new { personnelGroup = cardholderGroup }];
                _logger.LogException(message, e);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_SQLException, operation => Localize.Keys_Operations_Insert, exception => ex, param => new { personnelGroup = cardholderGroup }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_DbException, operation => Localize.Keys_Operations_Insert, exception => ex, param => new { personnelGroup = cardholderGroup }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.Keys_Exception_UnhandledException, operation => Localize.Keys_Operations_Insert, exception => ex, param => new { personnelGroup = cardholderGroup }];
                _logger.LogException(message, ex);
                return new(StoreOperationResult.UnhandledException, message);
            }
        }


        /// <summary>
        /// Updates a personnel group. A null argument or a key that differs from the object's
        /// UniqueKey throws ArgumentNullException or ArgumentException to the caller.
        /// </summary>
        public async Task<StoreResult<CardholderGroup>> UpdateAsync(Guid uniqueKey, CardholderGroup cardholderGroup)
        {
            if (cardholderGroup == null)
                throw new ArgumentNullException(nameof(cardholderGroup));

            if (uniqueKey != cardholderGroup.UniqueKey)
                throw new ArgumentException(Resources.Common.Exceptions.KeyMismatch);

            var record = await FindByUniqueKeyAsync(uniqueKey);

            //no change
            if (CompareUtils.CompareCardholderGroups(cardholderGroup, record))
                return new(StoreOperationResult.Ok, cardholderGroup);

            // Copies the incoming values onto the tracked record, so the save below writes only
            // the columns the context sees as changed.
            _mapper.Map(cardholderGroup, record);

            await _context.SaveChangesAsync();

            var result = _mapper.Map<CardholderGroup>(record);

            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// For each group the person belongs to, returns that group's default access-level groups,
        /// keyed by the group's unique key. A person with no memberships gives an empty dictionary.
        /// A membership in a group that is not a personnel group makes the lookup return null, and
        /// the call then throws. Two membership rows for the same group would make Add throw on the
        /// duplicate key.
        /// </summary>
        public async Task<StoreResult<Dictionary<Guid, IEnumerable<AccessLevelGroup>>>> DefaultAccessLevelGroupsMemberOfAsync(Guid personnelKey)
        {
            Dictionary<Guid, IEnumerable<AccessLevelGroup>> result = new();

            foreach (var user in _context.UserGroups.Where(p => p.Personnel.UniqueKey == personnelKey)
                                     .Select(p => p.Group.UniqueKey).ToList())
            {
                var defaultLevelGroups = await DefaultAccessLevelGroupsAsync(user);

                result.Add(user, defaultLevelGroups.ReturnValue);
            }

            return new(StoreOperationResult.Ok, result);
        }

        /// <summary>
        /// The personnel group of that key with its default access rows and its members, or null.
        /// </summary>
        private Task<Group> FindByUniqueKeyAsync(Guid uniqueKey) =>
            _context.Groups
                .Include(p => p.GroupDefaultAccessLevels)
                .Include(p => p.UserGroups)
                .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey && p.GroupType == (int)e_PersonnelGroupType.Group);

        /// <summary>
        /// The members of a personnel group, filtered and ordered by GroupMember members; without
        /// an ordering the names decide.
        /// </summary>
        public IQueryable<GroupMember> Members(Guid uniqueKey, string where = null, string orderBy = null)
        {
            // Starts from membership rows, without tracking, and matches only the group's unique
            // key, with no group-type filter.
            IQueryable<Personnel> records = _context.UserGroups.AsNoTracking()
                .Where(p => p.Group.UniqueKey == uniqueKey)
                .Select(p => p.Personnel);

            // The filter string uses GroupMember member names and is translated to Personnel
            // through the mapper configuration.
            if (!string.IsNullOrEmpty(where))
                records = records.Where<Personnel, GroupMember>(_mapper.ConfigurationProvider, where);

            // Without a sort string, members are ordered by last name and then first name, which
            // gives paging a stable order.
            records = string.IsNullOrEmpty(orderBy)
                ? records.OrderBy(p => p.LastName).ThenBy(p => p.FirstName)
                : records.OrderBy<Personnel, GroupMember>(_mapper.ConfigurationProvider, orderBy);

            // Nothing runs here; the projected query executes when the caller enumerates it, on
            // this store's context.
            return records.ProjectTo<GroupMember>(_mapper.ConfigurationProvider);
        }
    }
}
