using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The mode command of a monitor point group, published to the vendors' handlers.
    /// </summary>
    public interface IMonitorPointGroupStore
    {
        Task<StoreResult<bool>> ModeAsync(Guid monitorPointGroupKey, ControlMPG mode);
    }
}
