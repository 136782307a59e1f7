/*
 * Declares one call that returns the card formats matching a where string, wrapped in a
 * StoreResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The card formats.
    /// </summary>
    public interface ICardFormatStore
    {
        Task<StoreResult<List<DataObjects.CardFormat>>> GetAll(string where);
    }
}
