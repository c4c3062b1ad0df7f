/*
 * Copies raw memory between managed arrays and unmanaged pointers. Each managed array is pinned
 * with fixed so the garbage collector cannot move it while Buffer.MemoryCopy runs. Every copy size
 * is a byte count, and it is also passed as the destination capacity, so the caller alone must
 * make sure the destination is large enough. The generic overloads take offsets in elements of T,
 * while the byte-array overloads take offsets in bytes.
 */
using System;
using System.Runtime.CompilerServices;

namespace LansaLix.Ares.Navigation.Collections
{
    public class CollectionStore
    {
        public CollectionStore()
        {
        }
    }

    public static class MemoryCopy
    {
        /// <summary>
        /// Copies length bytes, not length elements of T, into the start of destination; copying 3
        /// ints needs length 12. The length &gt; 0 guard also skips taking &amp;destination[0],
        /// which would throw on an empty array.
        /// </summary>
        public static unsafe void Copy<T>(void* source, T[] destination, int length) where T : unmanaged
        {
            if (length > 0)
            {
                fixed (T* d = &destination[0])
                {
                    Buffer.MemoryCopy(source, d, length, length);
                }
            }
        }
        /// <summary>
        /// sourceOffset indexes elements of T, so with int and sourceOffset 2 the copy starts 8
        /// bytes into the array, while length still counts bytes.
        /// </summary>
        public static unsafe void Copy<T>(T[] source, int sourceOffset, void* destination, int destinationOffset, int length) where T : unmanaged
        {
            if (length > 0)
            {
                // Pinning the managed array ensures the memory doesn't move while we button-punch it
                fixed (T* s = &source[sourceOffset])
                {
                    // add the destinationOffset THEN multiply by the size of struct
                    T* d = (T*)destination + destinationOffset;
                    Buffer.MemoryCopy(s, d, length, length);
                }
            }
        }

        /// <summary>
        /// Both offsets are in bytes here: sourceOffset is added to the raw pointer and
        /// destinationOffset is an array index. Only the start index is bounds-checked by the array
        /// access.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void Copy(void* source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            if (length > 0)
            {
                fixed (byte* d = &destination[destinationOffset])
                {
                    Buffer.MemoryCopy((byte*)source + sourceOffset, d, length, length);
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void Copy(byte[] source, int sourceOffset, void* destination, int destinationOffset, int length)
        {
            if (length > 0)
            {
                fixed (byte* s = &source[sourceOffset])
                {
                    byte* d = (byte*)destination + destinationOffset;
                    Buffer.MemoryCopy(s, d, length, length);
                }
            }
        }

        /// <summary>
        /// Same as the void* overload, but the address arrives as an nint and is cast to a byte
        /// pointer before destinationOffset is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void Copy(byte[] source, int sourceOffset, nint destination, int destinationOffset, int length)
        {
            if (length > 0)
            {
                fixed (byte* s = &source[sourceOffset])
                {
                    byte* d = (byte*)destination + destinationOffset;
                    Buffer.MemoryCopy(s, d, length, length);
                }
            }
        }
        /// <summary>
        /// Both arrays are pinned at once, and only the two start indices are bounds-checked, so
        /// offset plus length must fit inside both arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void Copy(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            if (length > 0)
            {
                fixed (byte* s = &source[sourceOffset])
                {
                    fixed (byte* d = &destination[destinationOffset])
                    {
                        Buffer.MemoryCopy(s, d, length, length);
                    }
                }
            }
        }

        /// <summary>
        /// Reinterprets bytes as T values. All source.Length bytes are copied, so destination must
        /// span at least that many bytes; 16 bytes fill 4 ints. The early return keeps
        /// &amp;source[0] from throwing on an empty source.
        /// </summary>
        public static unsafe void Copy<T>(byte[] source, T[] destination) where T : unmanaged
        {
            if (source.Length == 0)
            {
                return;
            }
            fixed (byte* s = &source[0])
            {
                fixed (T* d = &destination[0])
                {
                    Buffer.MemoryCopy(s, d, source.Length, source.Length);
                }
            }
        }

        /// <summary>
        /// Sized by destination rather than source: destination.Length bytes are read out of
        /// source, so source must span at least that many bytes.
        /// </summary>
        public static unsafe void Copy<T>(T[] source, byte[] destination) where T : unmanaged
        {
            if (destination.Length == 0)
            {
                return;
            }
            fixed (T* s = &source[0])
            {
                fixed (byte* d = &destination[0])
                {
                    Buffer.MemoryCopy(s, d, destination.Length, destination.Length);
                }
            }
        }
    }

}
