using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The mode command of an output point, published to the vendors' handlers.
    /// </summary>
    public interface IOutputPointStore
    {
        Task<StoreResult<bool>> ModeAsync(Guid outputPointKey, ControlPointMode mode);
    }
}
