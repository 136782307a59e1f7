namespace Flex.Relay.Services.Abstractions;

/// <summary>
/// The hardware items of the database, looked up by type and key.
/// </summary>
public interface IHardwareCache
{
    IEnumerable<IHardware> GetAll();

    IEnumerable<IHardware> GetAllByType(string filter);

    IEnumerable<IHardware> GetAllByHardwareType(string filter);

    IHardware GetByUniqueKey(Guid key);

    IHardware GetByUniqueKey(Guid uniqueKey, Guid parentKey);

    IHardware GetByIndex(string index);

    Task Refresh();
}
