using System;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The mask command of an input point, published to the vendors' handlers.
    /// </summary>
    public interface IInputPointStore
    {
        Task<StoreResult<bool>> MaskAsync(Guid inputPointKey, bool mask);
    }
}
