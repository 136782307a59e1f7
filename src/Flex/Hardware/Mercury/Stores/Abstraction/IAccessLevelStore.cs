/*
 * Fetches one Mercury access level by its unique key asynchronously, wrapped in a StoreResult.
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
    /// One Mercury access level.
    /// </summary>
    public interface IAccessLevelStore
    {
        Task<StoreResult<AccessLevel>> LookupAsync(Guid uniqueKey);
    }
}
