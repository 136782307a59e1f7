/*
 * Declares the operations on operator profiles, keyed by profile name string. It covers counting,
 * member counts, lookup, insert, update and delete. It also reads rights: as a default byte array,
 * as OperatorRight lists or as a tree. Nullable annotations are enabled in this file, so the
 * optional where and orderBy parameters are declared string?.
 */
#nullable enable
using System.ComponentModel;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.MapperProfiles;
using Flex.API.Enumerations;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges.Attributes;
using Flex.Privileges.Tree;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data.Common;
using System.Collections;
using Microsoft.EntityFrameworkCore.Query;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the operatorprofile store.
/// </summary>
public interface IOperatorProfileStore
{
    Task<StoreResult<int>> CountAsync(string? where = default);

    Task<StoreResult<int>> MemberCountAsync(string profileName);

    /// <summary>
    /// Synchronous. This returns a bare byte array, while DefaultRights below wraps its
    /// OperatorRight list in a StoreResult.
    /// </summary>
    byte[] DefaultRightsArray();

    StoreResult<IEnumerable<OperatorRight>> DefaultRights();

    Task<StoreResult<OperatorProfile>> DeleteAsync(string profileName);

    Task<StoreResult<OperatorProfile>> InsertAsync(OperatorProfile profile);

    Task<StoreResult<OperatorProfile>> LookupAsync(string profileName);

    IQueryable<Operator> LookupMembers(string operatorProfile, string? where = default, string? orderBy = default);

    /// <summary>
    /// params lets callers list any number of UserRights. The next overload also takes a profile
    /// name.
    /// </summary>
    Task<IEnumerable<OperatorRight>> RightsAsync(params UserRights[] rights);

    Task<IEnumerable<OperatorRight>> RightsAsync(string operatorProfile, params UserRights[] rights);

    StoreResult<IEnumerable<TreeData>> RightsTree();

    Task<StoreResult<OperatorProfile>> UpdateAsync(string profileName, OperatorProfile operatorProfile);

    /// <summary>
    /// excludeRights defaults to false, so a plain call asks for the rights along with each
    /// profile.
    /// </summary>
    IQueryable<OperatorProfile> GetAll(string? where = default, string? orderBy = default, bool excludeRights = false);
}
