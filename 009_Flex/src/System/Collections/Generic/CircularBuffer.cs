namespace System.Collections.Generic;

/// <summary>
/// A list of at most <c>capacity</c> items; of the items it is given, the first ones are kept.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
    private readonly T[] _items;

    public CircularBuffer(int capacity) : this(capacity, Array.Empty<T>())
    {
    }

    public CircularBuffer(int capacity, T[] items)
    {
        if (capacity < 1) throw new ArgumentOutOfRangeException(nameof(capacity));
        Capacity = capacity;
        _items = (items ?? Array.Empty<T>()).Take(capacity).ToArray();
    }

    public int Capacity { get; }

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
