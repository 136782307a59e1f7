/*
 * Contract for drivers: a count, a composable query and a lookup by unique key; unlike the other
 * stores, none is scoped by a parent key.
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
    /// The DRARAVAN drivers (sites).
    /// </summary>
    public interface IDriverStore
    {
        Task<StoreResult<int>> CountAsync(string where = null);

        IQueryable<Driver> GetAll(string where, string orderBy);

        Task<StoreResult<Driver>> LookupAsync(Guid uniqueKey);
    }
}
