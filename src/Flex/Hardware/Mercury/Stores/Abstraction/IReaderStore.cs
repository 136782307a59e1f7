/*
 * Declares reader reads: an awaited count and lookup wrapped in StoreResult, and an IQueryable
 * listing whose where and orderBy arguments have no defaults.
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
    /// The Mercury readers, optionally of one sub-controller.
    /// </summary>
    public interface IReaderStore
    {
        Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null);

        IQueryable<Reader> GetAll(Guid? subControllerKey, string where, string orderBy);

        Task<StoreResult<Reader>> LookupAsync(Guid uniqueKey);
    }
}
