using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.ThyssenKrupp.DataObjects;

namespace Flex.Hardware.ThyssenKrupp.Stores.Abstraction
{
    /// <summary>
    /// The floors of the elevator system.
    /// </summary>
    public interface IFloorStore
    {
        Task<StoreResult<IEnumerable<Floor>>> GetAllAsync();
    }
}
