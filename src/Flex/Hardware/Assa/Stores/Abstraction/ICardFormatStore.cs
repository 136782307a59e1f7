using Flex.Common.Stores;
using Flex.Hardware.Assa.DataObjects;

namespace Flex.Hardware.Assa.Stores.Abstraction;

/// <summary>
/// The card formats of the ASSA door service routers.
/// </summary>
public interface ICardFormatStore
{
    Task<StoreResult<List<AssaCardFormat>>> GetAll(string? where);
}
