/*
 * Read contract for Mercury channels: count, query and lookup by key, with where and orderBy
 * passed as text.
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
    /// The Mercury channels, optionally of one driver.
    /// </summary>
    public interface IChannelStore
    {
        Task<StoreResult<int>> CountAsync(Guid? driverKey, string where);

        /// <summary>
        /// Results stay an unexecuted IQueryable, so further filtering or paging composes before
        /// enumeration.
        /// </summary>
        IQueryable<Channel> GetAll(Guid? driverKey, string where, string orderBy);

        Task<StoreResult<Channel>> LookupAsync(Guid uniqueKey);
    }
}
