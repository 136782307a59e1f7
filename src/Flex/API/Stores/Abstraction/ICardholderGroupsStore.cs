/*
 * Declares the operations on cardholder groups: reading them, managing the access level groups a
 * group grants by default, adding and removing members, and applying or clearing access levels for
 * a whole group. Each membership change takes a boolean whose name covers adding or removing
 * default access levels along with the members. Counts and member lists accept optional where and
 * orderBy strings. Most other calls return StoreResult wrappers. AccessLevelGroup is aliased to
 * the API data object.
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

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the cardholdergroups store.
    /// </summary>
    public interface ICardholderGroupsStore
    {
        Task<StoreResult<IEnumerable<CardholderGroup>>> GetAllAsync();

        Task<StoreResult<CardholderGroup>> GetAsync(Guid uniqueKey);

        Task<StoreResult<IEnumerable<CredentialAccessLevel>>> DefaultAccessLevelsAsync(Guid uniqueKey);

        Task<StoreResult<IEnumerable<AccessLevelGroup>>> DefaultAccessLevelGroupsAsync(Guid uniqueKey);

        /// <summary>
        /// With params, callers can pass one id, several ids or an array. The answer is a bool
        /// inside a StoreResult. The delete call below has the same shape.
        /// </summary>
        Task<StoreResult<bool>> AddToDefaultAccessLevelGroupsAsync(Guid uniqueKey, params Guid[] accessLevelGroupIds);

        Task<StoreResult<bool>> DeleteFromDefaultAccessLevelGroupsAsync(Guid uniqueKey, params Guid[] accessLevelGroupIds);

        /// <summary>
        /// This overload takes an optional where string. The next one takes a group key instead.
        /// </summary>
        Task<StoreResult<int>> CountAsync(string? where = null);

        Task<StoreResult<int>> CountAsync(Guid uniqueKey);

        /// <summary>
        /// Adds many personnel keys to one group. AddToGroups goes the other way, taking one
        /// personnel key and many group keys.
        /// </summary>
        Task<StoreResult<IEnumerable<GroupMember>>> AddMembersAsync(Guid groupId, IEnumerable<Guid> personnelIds, bool addDefaultAccessLevels);

        Task<StoreResult<GroupMember>> AddToGroups(Guid personnelKey, IEnumerable<Guid> groupIds, bool addDefaultAccessLevels);

        /// <summary>
        /// Mirrors AddMembersAsync, and its flag is named for removing default access levels.
        /// </summary>
        Task<StoreResult<IEnumerable<GroupMember>>> RemoveMembersAsync(Guid groupId, IEnumerable<Guid> personnelIds, bool removeDefaultAccessLevels);

        Task<StoreResult<GroupMember>> RemoveFromGroups(Guid personnelKey, IEnumerable<Guid> groupKeys, bool removeDefaultAccessLevels);

        Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid groupKey, List<Guid> accessLevelKeys);

        /// <summary>
        /// Precision access names a list of door keys plus one time schedule id, which is an int
        /// rather than a Guid.
        /// </summary>
        Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid groupKey, List<Guid> doorKeys, int timeScheduleId);

        Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid groupKey);

        Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid groupKey, List<Guid> groupKeys);

        Task<StoreResult<CardholderGroup>> InsertAsync(CardholderGroup cardholderGroup);

        Task<StoreResult<CardholderGroup>> UpdateAsync(Guid uniqueKey, CardholderGroup cardholderGroup);

        /// <summary>
        /// The result maps Guid keys to sets of access level groups, all for the single personnel
        /// key passed in.
        /// </summary>
        Task<StoreResult<Dictionary<Guid, IEnumerable<AccessLevelGroup>>>> DefaultAccessLevelGroupsMemberOfAsync(Guid personnelKey);

        /// <summary>
        /// Unlike most members, this one is synchronous and returns a composable IQueryable.
        /// </summary>
        IQueryable<GroupMember> Members(Guid uniqueKey, string where = null, string orderBy = null);
    }
}
