namespace Flex.Client.Services.Abstractions;

/// <summary>
/// Reference data cached by type in memory and browser storage; see <see cref="StorageCaching"/>.
/// </summary>
public interface IStorageCaching
{
    Task Remove<T>();

    Task Clear();

    void Register<T>(string url, TimeSpan span, bool paged);

    Task<T> Retrieve<T>(T defaultValue) where T : class;

    Task<T> Retrieve<T>(bool forceFetch = false, T defaultValue = null) where T : class;

    Task Store(Type type, object value);

    Task Store<T>(T value);
}
