/*
 * Declares counting, listing and lookup of direct commands, plus execution of one command by its
 * unique key. Every call is async and returns a StoreResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The direct commands and their execution.
    /// </summary>
    public interface IDirectCommandStore
    {
        Task<StoreResult<int>> CountAsync();

        Task<StoreResult<IEnumerable<DirectCommand>>> GetAll();

        Task<StoreResult<DirectCommand>> LookupAsync(Guid uniqueKey);

        Task<StoreResult<bool>> ExecuteAsync(Guid uniqueKey);
    }
}
