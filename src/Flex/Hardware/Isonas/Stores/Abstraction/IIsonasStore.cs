using System;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Isonas.Stores.Abstraction
{
    /// <summary>
    /// Maintenance requests to Isonas doors, sent on the "isonas-system" queue.
    /// </summary>
    public interface IIsonasStore
    {
        Task<StoreResult<bool>> UpgradeFirmware(Guid doorKey);

        Task<StoreResult<bool>> Reboot(Guid doorKey);

        Task<StoreResult<bool>> Confirm(Guid doorKey);

        Task<StoreResult<bool>> Audit(Guid doorKey);

        Task<StoreResult<bool>> DecommissionDoor(Guid doorKey, bool decommission);

        StoreResult<bool> SendOnlineStatus();
    }
}
