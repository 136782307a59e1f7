/*
 * Contract for Mercury doors: count, query, lookup by key, and trace history as a composable
 * query.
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
    /// The Mercury doors, optionally of one controller, with their trace history.
    /// </summary>
    public interface IDoorStore
    {
        Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where = null);

        IQueryable<Door> GetAll(Guid? controllerKey, string where, string orderBy);

        Task<StoreResult<Door>> LookupAsync(Guid uniqueKey);

        /// <summary>
        /// Where and orderBy default to null, so a caller can ask for trace history with the door
        /// key alone.
        /// </summary>
        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? doorKey, string where = null, string orderBy = null);
    }
}
