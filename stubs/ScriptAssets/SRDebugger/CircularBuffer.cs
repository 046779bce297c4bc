// Stand-in for the debug-console store asset's CircularBuffer: a fixed-capacity ring, oldest entry first;
// pushing onto a full buffer drops the oldest. Not thread-safe.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SRDebugger
{
    public class CircularBuffer<T> : IReadOnlyList<T>
    {
        readonly T[] items;
        int start;

        public CircularBuffer(int capacity)
        {
            if (capacity < 1) throw new ArgumentOutOfRangeException(nameof(capacity));
            items = new T[capacity];
        }

        public int Capacity => items.Length;
        public int Count { get; private set; }
        public bool IsFull => Count == items.Length;
        public bool IsEmpty => Count == 0;

        /// <summary>0 is the oldest entry.</summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return items[(start + index) % items.Length];
            }
        }

        public T Front() => this[0];
        public T Back() => this[Count - 1];

        public void PushBack(T item)
        {
            if (IsFull)
            {
                items[start] = item;
                start = (start + 1) % items.Length;
            }
            else
            {
                items[(start + Count) % items.Length] = item;
                Count++;
            }
        }

        public void Clear()
        {
            Array.Clear(items, 0, items.Length);
            start = 0;
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
