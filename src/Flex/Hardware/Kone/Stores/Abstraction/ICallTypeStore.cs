using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Kone.DataObjects;

namespace Flex.Hardware.Kone.Stores.Abstraction
{
    /// <summary>
    /// The call types a credential profile can name.
    /// </summary>
    public interface ICallTypeStore
    {
        Task<StoreResult<IEnumerable<CallType>>> GetAllAsync();
    }
}
