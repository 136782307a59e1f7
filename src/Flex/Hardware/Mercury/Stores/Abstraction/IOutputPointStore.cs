/*
 * Declares output point reads in the same shape as the input point contract: awaited count and
 * lookup wrapped in StoreResult, and IQueryable listing and trace history that callers compose
 * further.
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
    /// The Mercury output points, optionally of one sub-controller, with their trace history.
    /// </summary>
    public interface IOutputPointStore
    {
        Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null);

        IQueryable<OutputPoint> GetAll(Guid? subControllerKey, string where, string orderBy);

        Task<StoreResult<OutputPoint>> LookupAsync(Guid uniqueKey);

        /// <summary>
        /// Trace history can be called with just a key, because where and orderBy default to null.
        /// </summary>
        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? outputPointKey, string where = null, string orderBy = null);
    }
}
