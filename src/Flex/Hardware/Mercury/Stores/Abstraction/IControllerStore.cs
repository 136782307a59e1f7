/*
 * Contract for Mercury controllers: counting, listing, lookup and deletion, plus queries over time
 * schedule and monitor point group trace history and over access levels and their members. Async
 * methods wrap their result in StoreResult, while the others return IQueryable for further
 * composition.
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
    /// The Mercury controllers (panels), optionally of one driver, with their trace history and access levels.
    /// </summary>
    public interface IControllerStore
    {
        Task<StoreResult<int>> CountAsync(Guid? driver, string? where = null);

        Task<StoreResult<Controller>> DeleteAsync(Guid uniqueKey);

        /// <summary>
        /// Lists MinimalController records, whereas LookupAsync and DeleteAsync return the full
        /// Controller type.
        /// </summary>
        IQueryable<MinimalController> GetAll(Guid? driver, string? where, string orderBy);

        Task<StoreResult<Controller>> LookupAsync(Guid uniqueKey);

        IQueryable<Flex.API.DataObjects.TraceHistory> MonitorPointGroupsTraceHistory(Guid? controllerKey, string where, string orderBy);

        IQueryable<Flex.API.DataObjects.TraceHistory> TimeScheduleTraceHistory(Guid? controllerKey, string where, string orderBy);

        IQueryable<AccessLevel> GetAccessLevels(Guid? uniqueKey, string where, string orderBy);

        /// <summary>
        /// Unlike GetAccessLevels, this takes a non-nullable controller key.
        /// </summary>
        IQueryable<AccessLevelMember> LookupAccessLevelsMembers(Guid uniqueKey, string where, string orderBy);
    }
}
