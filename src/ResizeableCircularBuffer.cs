/*
 * A growable ring buffer. front is the slot of item 0, and item i sits at (front + i) mod the
 * array length. PushBack adds at the back and PopFront takes from the front.
 */
using System;

namespace LansaLix
{
    /// <summary>
    /// A double-ended queue in a ring of slots that doubles when full. Index 0 is the front.
    /// </summary>
    public sealed class ResizeableCircularBuffer<T>
    {
        private T[] items;
        private int front;

        public int Count { get; private set; }
        public bool IsEmpty => Count == 0;

        public ResizeableCircularBuffer(int capacity)
        {
            // A capacity of 0 or less becomes 1, so doubling in PushBack always makes room.
            items = new T[Math.Max(1, capacity)];
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new IndexOutOfRangeException($"Index {index} outside a buffer of {Count}");
                }
                // Example: array length 4, front 3, index 2 gives slot (3 + 2) % 4 = 1.
                return items[(front + index) % items.Length];
            }
        }

        public void PushBack(T item)
        {
            if (Count == items.Length)
            {
                // Items are copied in logical order, which unwinds any wrap. That is why front can
                // be reset to 0 afterwards.
                var grown = new T[items.Length * 2];
                for (int i = 0; i < Count; i++)
                {
                    grown[i] = this[i];
                }
                items = grown;
                front = 0;
            }
            items[(front + Count) % items.Length] = item;
            Count++;
        }

        public T PopFront()
        {
            // On an empty buffer this throws through the index check before front or Count change.
            T item = PeekFront();
            // The vacated slot is cleared so the array holds no reference to the popped item.
            items[front] = default;
            front = (front + 1) % items.Length;
            Count--;
            return item;
        }

        public T PeekFront() => this[0];

        public T PeekBack() => this[Count - 1];
    }
}
