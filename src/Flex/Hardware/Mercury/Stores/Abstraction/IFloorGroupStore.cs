/*
 * Declares one read for Mercury floor groups: fetching all of them asynchronously, wrapped in a
 * StoreResult carrying the outcome.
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
    /// The Mercury floor groups.
    /// </summary>
    public interface IFloorGroupStore
    {
        Task<StoreResult<IEnumerable<FloorGroup>>> GetAllAsync();
    }
}
