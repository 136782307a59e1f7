using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The time schedules, optionally of one time schedule set.
    /// </summary>
    public interface ITimeScheduleStore
    {
        Task<StoreResult<int>> CountAsync(Guid? timeScheduleSet, string? where = null);

        IQueryable<DataObjects.TimeSchedule> GetAll(Guid? timeScheduleSet, string? where, string? orderBy);

        Task<StoreResult<DataObjects.TimeSchedule>> LookupAsync(Guid uniqueKey);
    }
}
