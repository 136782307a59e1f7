using System;
using System.Threading.Tasks;
using Flex.API.Enumerations;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The commands of a door, published to the vendors' handlers.
    /// </summary>
    public interface IDoorStore
    {
        Task<StoreResult<bool>> MaskAsync(Guid doorKey, DoorAlarm alarm, bool mask);

        Task<StoreResult<bool>> ModeAsync(Guid doorKey, CommandCode commandCode, string mode, int duration = 0);

        Task<StoreResult<bool>> MomentaryUnlockAsync(Guid doorKey);
    }
}
