using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The intervals of the time schedules, optionally of one time schedule.
    /// </summary>
    public interface ITimeScheduleIntervalStore
    {
        Task<StoreResult<int>> CountAsync(Guid? timeSchedule, string? where = null);

        IQueryable<DataObjects.TimeScheduleInterval> GetAll(Guid? timeSchedule, string? where, string? orderBy);

        Task<StoreResult<DataObjects.TimeScheduleInterval>> LookupAsync(Guid uniqueKey);
    }
}
