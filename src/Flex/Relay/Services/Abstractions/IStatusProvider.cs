using Flex.Relay.Interop;

namespace Flex.Relay.Services.Abstractions;

/// <summary>
/// The live statuses that the DRARAVAN driver reports through the relay.
/// </summary>
public interface IStatusProvider
{
    /// <summary>
    /// Returns the statuses that were new or changed.
    /// </summary>
    IEnumerable<Status> AddOrUpdate(Status[] status);

    IEnumerable<Status> GetAll();

    IEnumerable<Status> GetAllByType(string filter);

    IEnumerable<Status> GetAllBySourceSystem(int sourceSystem);

    IEnumerable<Status> GetAllByHardwareType(string filter);

    Status GetByUniqueKey(string key);
}
