using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The commands of an elevator, published to the vendors' handlers.
    /// </summary>
    public interface IElevatorStore
    {
        Task<StoreResult<bool>> ModeAsync(Guid elevatorKey, DoorMode mode);

        Task<StoreResult<bool>> MomentaryUnlockFloorsAsync(Guid elevatorKey, List<int> floors);
    }
}
