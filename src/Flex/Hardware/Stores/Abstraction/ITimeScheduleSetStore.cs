/*
 * Declares counting, querying and key lookup of time schedule sets. GetAll returns an IQueryable,
 * and its where and orderBy strings may be null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The time schedule sets.
    /// </summary>
    public interface ITimeScheduleSetStore
    {
        Task<StoreResult<int>> CountAsync(string? where = null);

        IQueryable<DataObjects.TimeScheduleSet> GetAll(string? where, string? orderBy);

        Task<StoreResult<DataObjects.TimeScheduleSet>> LookupAsync(Guid uniqueKey);
    }
}
