/*
 * Declares sub-controller reads with nullable annotations: count and lookup wrapped in
 * StoreResult, plus an IQueryable listing.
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
    /// The Mercury sub-controllers, optionally of one controller.
    /// </summary>
    public interface ISubControllerStore
    {
        Task<StoreResult<int>> CountAsync(Guid? controllerKey, string? where = null);

        IQueryable<SubController> GetAll(Guid? controllerKey, string? where, string? orderBy);

        /// <summary>
        /// The wrapped SubController is declared nullable, so callers must allow for a null value
        /// inside the result.
        /// </summary>
        Task<StoreResult<SubController?>> LookupAsync(Guid uniqueKey);
    }
}
