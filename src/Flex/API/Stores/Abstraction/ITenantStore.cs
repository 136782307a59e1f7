using System.Linq.Expressions;
using System.Linq.DynamicLinq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Stores.Abstraction;

/// <summary>
/// What the controllers and the other stores ask of the tenant store.
/// </summary>
public interface ITenantStore
{
    Task<StoreResult<int>> CountAsync(string? where = default);

    Task<StoreResult<IEnumerable<DataObjects.Tenant>>> GetAllAsync();
}
