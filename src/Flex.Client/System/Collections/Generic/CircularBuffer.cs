namespace System.Collections.Generic;

/// <summary>
/// A list of at most <c>capacity</c> items; of the items it is given, the first ones are kept.
/// PushBack adds one at the back and, when full, drops the oldest at the front.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
    private readonly List<T> _items;

    public CircularBuffer(int capacity) : this(capacity, Array.Empty<T>())
    {
    }

    public CircularBuffer(int capacity, T[] items)
    {
        if (capacity < 1) throw new ArgumentOutOfRangeException(nameof(capacity));
        Capacity = capacity;
        _items = (items ?? Array.Empty<T>()).Take(capacity).ToList();
    }

    public int Capacity { get; }

    public void PushBack(T item)
    {
        if (_items.Count == Capacity) _items.RemoveAt(0);
        _items.Add(item);
    }

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
