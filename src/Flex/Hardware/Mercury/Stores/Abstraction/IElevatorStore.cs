/*
 * Contract for Mercury elevators, matching the door store: count, query, lookup by key and trace
 * history.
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
    /// The Mercury elevators, optionally of one controller, with their trace history.
    /// </summary>
    public interface IElevatorStore
    {
        Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where = default);

        IQueryable<Elevator> GetAll(Guid? controllerKey, string where, string orderBy);

        Task<StoreResult<Elevator>> LookupAsync(Guid uniqueKey);

        /// <summary>
        /// Default on a string parameter is null, so trace history can be requested with the
        /// elevator key alone; GetAll has no such defaults.
        /// </summary>
        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? elevatorKey, string where = default, string orderBy = default);
    }
}
