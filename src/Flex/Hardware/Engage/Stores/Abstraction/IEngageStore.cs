using System;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Engage.Stores.Abstraction
{
    /// <summary>
    /// Requests to Engage doors and gateways, sent on the "engage-system" queue.
    /// </summary>
    public interface IEngageStore
    {
        Task<StoreResult<bool>> Download(Guid uniqueKey, string download);

        Task<StoreResult<bool>> UpgradeFirmware(Guid uniqueKey, bool updateGateway, bool updateLock);

        Task<StoreResult<bool>> RefreshSiteStatus(Guid uniqueKey);
    }
}
