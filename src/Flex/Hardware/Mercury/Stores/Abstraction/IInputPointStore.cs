/*
 * Declares input point reads: count and lookup are awaited and wrapped in StoreResult, while
 * listing and trace history return IQueryable for callers to compose.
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
    /// The Mercury input points, optionally of one sub-controller, with their trace history.
    /// </summary>
    public interface IInputPointStore
    {
        Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null);

        /// <summary>
        /// Here where and orderBy have no defaults, so every caller passes both, even as null.
        /// </summary>
        IQueryable<InputPoint> GetAll(Guid? subControllerKey, string where, string orderBy);

        Task<StoreResult<InputPoint>> LookupAsync(Guid uniqueKey);

        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? inputPointKey, string where = null, string orderBy = null);
    }
}
