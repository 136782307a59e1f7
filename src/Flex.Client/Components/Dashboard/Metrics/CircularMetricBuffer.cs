/*
 * A fixed-capacity ring buffer of metric readings that overwrites its oldest entry once full,
 * exposed as a collection of Point<T> whose X is the position counted from the oldest value.
 * _start marks the oldest slot and _end the slot after the newest. When the buffer is full the two
 * are equal, so Size is what tells full from empty. Pushes, Clear and Remove raise
 * CollectionChanged; PopBack and PopFront do not. ToArray and enumeration read the live region as
 * two array segments: the run from _start, then the wrapped head up to _end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Flex.Client.Components.Dashboard.Metrics
{
    public class CircularMetricBuffer<T> : ICollection<Point<T>>, IEnumerable<Point<T>>, INotifyCollectionChanged
    {
        /// <summary>
        /// Backing storage. Its length is the capacity and never changes after construction.
        /// </summary>
        private readonly T[] _buffer;

        /// <summary>
        /// Physical index of the oldest value.
        /// </summary>
        private int _start;
        /// <summary>
        /// Physical index where the next PushBack writes. It wraps to 0 past the last slot.
        /// </summary>
        private int _end;

        /// <summary>
        /// Seeds the buffer with items in order. For example, capacity 3 with two items gives Size
        /// 2, _start 0 and _end 2. Three items give _end 0, because the next write wraps to slot 0.
        /// </summary>
        public CircularMetricBuffer(int capacity = 100, params T[] items)
        {
            if (capacity < 1)
                throw new ArgumentException("Circular buffer cannot have negative or zero capacity.", nameof(capacity));
            if (items == null)
                throw new ArgumentNullException(nameof(items));
            if (items.Length > capacity)
                throw new ArgumentException("Too many items to fit circular buffer", nameof(items));

            _buffer = new T[capacity];

            Array.Copy(items, _buffer, items.Length);
            Size = items.Length;

            _start = 0;
            _end = (Size == capacity) ? 0 : Size;
        }

        public int Capacity => _buffer.Length;
        public bool IsFull => Size == Capacity;
        public bool IsEmpty => Size == 0;
        public int Size { get; private set; }

        public int Count => Size;

        public bool IsReadOnly => false;

        public T Front()
        {
            ThrowIfEmpty();
            return _buffer[_start];
        }

        public T Back()
        {
            ThrowIfEmpty();
            // The newest value sits just before _end, or in the last array slot when _end has
            // wrapped to 0.
            return _buffer[(_end != 0 ? _end : Capacity) - 1];
        }

        public T this[int index]
        {
            get
            {
                if (IsEmpty)
                    throw new IndexOutOfRangeException($"Cannot access index {index}. Buffer is empty");
                if (index >= Size)
                    throw new IndexOutOfRangeException($"Cannot access index {index}. Buffer size is {Size}");
                // Maps the logical position, where 0 is the oldest, to a physical array slot.
                int actualIndex = InternalIndex(index);
                return _buffer[actualIndex];
            }
            set
            {
                if (IsEmpty)
                    throw new IndexOutOfRangeException($"Cannot access index {index}. Buffer is empty");
                if (index >= Size)
                    throw new IndexOutOfRangeException($"Cannot access index {index}. Buffer size is {Size}");
                int actualIndex = InternalIndex(index);
                _buffer[actualIndex] = value;
            }
        }

        public void PushBack(T item)
        {
            // When full, the slot at _end is also the oldest, so the new item overwrites it and
            // _start moves with _end while Size stays at Capacity. For example, capacity 3 holding
            // a,b,c with both indexes at 0: pushing d writes slot 0, both indexes become 1, and
            // the contents read b,c,d.
            if (IsFull)
            {
                _buffer[_end] = item;
                Increment(ref _end);
                _start = _end;
            }
            else
            {
                _buffer[_end] = item;
                Increment(ref _end);
                ++Size;
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        public void PushFront(T item)
        {
            // When full, _start steps back onto the newest slot, which the item overwrites, and
            // _end follows. The newest value is therefore the one dropped.
            if (IsFull)
            {
                Decrement(ref _start);
                _end = _start;
                _buffer[_start] = item;
            }
            else
            {
                Decrement(ref _start);
                _buffer[_start] = item;
                ++Size;
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        /// <summary>
        /// Clears the vacated slot to default so it holds no stale reference. No CollectionChanged
        /// event is raised.
        /// </summary>
        public void PopBack()
        {
            ThrowIfEmpty("Cannot take elements from an empty buffer.");
            Decrement(ref _end);
            _buffer[_end] = default(T);
            --Size;
        }

        public void PopFront()
        {
            ThrowIfEmpty("Cannot take elements from an empty buffer.");
            _buffer[_start] = default(T);
            Increment(ref _start);
            --Size;
        }

        /// <summary>
        /// Copies the wrapped run first, then the head, so the result is ordered oldest to newest.
        /// </summary>
        public T[] ToArray()
        {
            T[] newArray = new T[Size];
            int newArrayOffset = 0;
            var segments = new[] { ArrayOne(), ArrayTwo() };
            foreach (var segment in segments)
            {
                if (segment.Array != null)
                    Array.Copy(segment.Array, segment.Offset, newArray, newArrayOffset, segment.Count);
                newArrayOffset += segment.Count;
            }
            return newArray;
        }

        /// <summary>
        /// Lazily yields each value wrapped in a Point, with X set to its logical position from 0
        /// upward.
        /// </summary>
        public IEnumerator<Point<T>> GetEnumerator()
        {
            int position = 0;
            var segments = new[] { ArrayOne(), ArrayTwo() };
            foreach (var segment in segments)
            {
                for (int i = 0; i < segment.Count; i++)
                {
                    if (segment.Array != null)
                        yield return new Point<T>(segment.Array[segment.Offset + i]) { X = position };
                    position++;
                }
            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void ThrowIfEmpty(string message = "Cannot access an empty buffer.")
        {
            if (IsEmpty)
            {
                throw new InvalidOperationException(message);
            }
        }

        private void Increment(ref int index)
        {
            // Wraps Capacity-1 forward to 0.
            if (++index == Capacity)
            {
                index = 0;
            }
        }

        private void Decrement(ref int index)
        {
            // Wraps 0 back to Capacity-1.
            if (index == 0)
            {
                index = Capacity;
            }
            index--;
        }

        private int InternalIndex(int index)
        {
            // Adds index to _start, subtracting Capacity when the sum would pass the array end.
            // For example, with capacity 5 and _start 3, index 1 gives 4 and index 2 gives
            // 3+2-5=0.
            return _start + (index < (Capacity - _start) ? index : index - Capacity);
        }

        private ArraySegment<T> ArrayOne()
        {
            if (IsEmpty)
            {
                return new ArraySegment<T>(new T[0]);
            }
            else if (_start >= _end)
            {
                return new ArraySegment<T>(_buffer, _start, _buffer.Length - _start);
            }
            else
            {
                return new ArraySegment<T>(_buffer, _start, _end - _start);
            }
        }

        private ArraySegment<T> ArrayTwo()
        {
            if (IsEmpty)
            {
                return new ArraySegment<T>(new T[0]);
            }
            else if (_start >= _end)
            {
                return new ArraySegment<T>(_buffer, 0, _end);
            }
            else
            {
                return new ArraySegment<T>(_buffer, _end, 0);
            }
        }

        /// <summary>
        /// Only Y is stored. The point's X is dropped, because positions come from the order of
        /// values.
        /// </summary>
        public void Add(Point<T> item)
        {
            PushBack(item.Y);
        }

        public void Clear()
        {
            // Zeroes every slot so that no old references stay reachable.
            Array.Clear(_buffer, 0, _buffer.Length);
            _start = 0;
            _end = 0;
            Size = 0;

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Compares stored values only, using default equality.
        /// </summary>
        public bool Contains(Point<T> item)
        {
            return Array.IndexOf(ToArray(), item.Y) >= 0;
        }

        public void CopyTo(Point<T>[] array, int arrayIndex)
        {
            foreach (var point in this)
                array[arrayIndex++] = point;
        }

        /// <summary>
        /// Finds the first equal value, shifts each later value one place toward the front through
        /// the indexer, then drops the duplicate at the back with PopBack. For example, 5,7,9 with
        /// 7 removed becomes 5,9,9 and then 5,9. The event reports the logical index.
        /// </summary>
        public bool Remove(Point<T> item)
        {
            int index = Array.IndexOf(ToArray(), item.Y);
            if (index < 0)
                return false;

            for (int i = index; i < Size - 1; i++)
                this[i] = this[i + 1];
            PopBack();

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item.Y, index));
            return true;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
