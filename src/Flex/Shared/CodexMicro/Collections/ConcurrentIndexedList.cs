using CodexMicroORM.Core;
using CodexMicroORM.Core.Collections;

namespace Flex.Shared.CodexMicro.Collections;

/// <summary>
/// A thread-safe list of items looked up by the values of the named properties it indexes.
/// </summary>
public class ConcurrentIndexedList<T> where T : class, ICEFIndexedListItem
{
    private readonly object _sync = new();
    private readonly List<T> _items = new();
    private readonly Dictionary<string, Dictionary<object, List<T>>> _indexes = new();
    private readonly HashSet<string> _unique = new();

    public ConcurrentIndexedList(string[] propertyNames)
    {
        foreach (var name in propertyNames)
            _indexes[name] = new Dictionary<object, List<T>>();
    }

    /// <summary>
    /// No two items may have the same value of this property: adding the second throws
    /// CEFInvalidStateException.
    /// </summary>
    public void AddUniqueConstraint(string propertyName)
    {
        lock (_sync)
        {
            _unique.Add(propertyName);
            if (!_indexes.ContainsKey(propertyName))
                _indexes[propertyName] = new Dictionary<object, List<T>>();
        }
    }

    /// <summary>
    /// Items whose value of this property is null are left out of its index (as of every index).
    /// </summary>
    public void AddNeverTrackNull(string propertyName)
    {
    }

    public void AddSafe(T item)
    {
        lock (_sync)
        {
            var values = _indexes.Keys.ToDictionary(p => p, p => item.GetValue(p, true));
            foreach (var name in _unique)
            {
                if (values[name] is not null && _indexes[name].TryGetValue(values[name], out var existing) && existing.Count > 0)
                    throw new CEFInvalidStateException($"An item with the same {name} is already in the list.");
            }

            _items.Add(item);
            foreach (var (name, value) in values)
            {
                if (value is null)
                    continue;
                if (!_indexes[name].TryGetValue(value, out var list))
                    _indexes[name][value] = list = new List<T>();
                list.Add(item);
            }
        }
    }

    public IEnumerable<T> GetAllByName(string propertyName, object value)
    {
        lock (_sync)
        {
            if (value is not null && _indexes.TryGetValue(propertyName, out var index))
                return index.TryGetValue(value, out var list) ? list.ToArray() : Array.Empty<T>();
            return _items.Where(p => Equals(p.GetValue(propertyName, true), value)).ToArray();
        }
    }

    public T GetFirstByName(string propertyName, object value)
    {
        return GetAllByName(propertyName, value).FirstOrDefault();
    }

    /// <summary>
    /// A copy of the items, which later changes of the list leave as it is.
    /// </summary>
    public IEnumerable<T> GetSnapshot()
    {
        lock (_sync)
            return _items.ToArray();
    }

    public void Clear()
    {
        lock (_sync)
        {
            _items.Clear();
            foreach (var index in _indexes.Values)
                index.Clear();
        }
    }
}
