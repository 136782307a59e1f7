using System.Linq;
using System.Threading.Tasks;
using Flex.Hardware.Axis.DataObjects;

namespace Flex.Hardware.Axis.Stores.Abstraction;

/// <summary>
/// The readers of an AXIS controller, kept as its I/O rows and their settings.
/// </summary>
public interface IReaderStore
{
    Task<IQueryable<Reader>> GetAllAsync(int site, int controllerId, string where, string orderBy);
}
