// Stand-in for the CircularBuffer library's ring buffer: a fixed capacity, pushing at the back
// past it drops the front item.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CircularBuffer
{
    /// <summary>
    /// A fixed array used as a ring, with start marking the front item.
    /// </summary>
    public sealed class CircularBuffer<T> : IEnumerable<T>
    {
        private readonly T[] buffer;
        private int start;
        private int size;

        public CircularBuffer(int capacity)
        {
            buffer = new T[capacity];
        }

        public int Capacity => buffer.Length;
        public int Size => size;
        public bool IsEmpty => size == 0;

        /// <summary>
        /// The item at index, counted from the front.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= size)
                    throw new IndexOutOfRangeException($"Index {index} outside a buffer of size {size}");
                return buffer[(start + index) % buffer.Length];
            }
        }

        /// <summary>
        /// On an empty buffer these throw IndexOutOfRangeException in this stub, unlike the
        /// library, which throws InvalidOperationException.
        /// </summary>
        public T Front() => this[0];
        public T Back() => this[size - 1];

        public void PushBack(T item)
        {
            if (size == buffer.Length)
            {
                buffer[start] = item;
                start = (start + 1) % buffer.Length;
            }
            else
            {
                buffer[(start + size) % buffer.Length] = item;
                size++;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < size; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
