using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Axis.DataObjects;

namespace Flex.Hardware.Axis.Stores.Abstraction;

/// <summary>
/// The inputs of an AXIS controller, kept as its I/O rows and their settings.
/// </summary>
public interface IInputStore
{
    Task<IQueryable<InputPoint>> GetAllAsync(int site, int controllerId, string where, string orderBy);
    Task<StoreResult<InputPoint>> UpdateAsync(int site, int controllerId, string name, InputPoint inputPoint);
}
