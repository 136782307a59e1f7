using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores.Abstraction
{
    /// <summary>
    /// The Mercury time schedules, their trace history and the command that sets a schedule's mode.
    /// </summary>
    public interface ITimeScheduleStore
    {
        Task ControlAsync(Guid timeSchedule, Guid parentKey, Flex.Hardware.Mercury.DataObjects.Enumerations.TimeScheduleControl command);

        Task<StoreResult<int>> CountAsync(string? where = null);

        IQueryable<Hardware.DataObjects.TimeSchedule> GetAll(string where, string orderBy);

        Task<StoreResult<Hardware.DataObjects.TimeSchedule>> LookupAsync(Guid uniqueKey);

        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? timeScheduleKey, string? where = null, string? orderBy = null);
    }
}
