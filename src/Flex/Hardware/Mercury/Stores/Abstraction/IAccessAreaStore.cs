/*
 * Read contract for Mercury access areas: a count, a query and a lookup by unique key, the async
 * ones wrapped in StoreResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores.Abstraction
{
    /// <summary>
    /// The Mercury access areas, optionally of one controller.
    /// </summary>
    public interface IAccessAreaStore
    {
        Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where);

        /// <summary>
        /// Returns an unexecuted IQueryable, so callers can add paging or projection before it
        /// runs; where and orderBy may be null.
        /// </summary>
        IQueryable<AccessArea> GetAll(Guid? controllerKey, string? where, string? orderBy);

        Task<StoreResult<AccessArea>> LookupAsync(Guid uniqueKey);
    }
}
