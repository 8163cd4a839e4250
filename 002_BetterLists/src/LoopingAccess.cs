using BetterLists;
using System;

namespace BetterLists
{
    /// <summary>
    /// Defines an object that when indexed/accessed loops across the contained object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LoopingAccess<T>
    {
        /// <summary>
        /// Wraps the caller's array without copying, so writes through the indexer change that
        /// array.
        /// </summary>
        Memory<T> backing;
        /// <summary>
        /// Creates a new looping access object from the given array.
        /// </summary>
        /// <param name="array"></param>
        public LoopingAccess(T[] array)
        {
            backing = new Memory<T>(array);
        }

        /// <summary>
        /// Returns the item of the given index from the collection.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[int index]
        { 
            // Indexes wrap by remainder: with length 5, index 7 reaches element 2. A negative
            // index gives a negative remainder and throws, and an empty array divides by zero.
            get => backing.Span[index % backing.Length];
            set => backing.Span[index % backing.Length] = value;
        }

        /// <summary>
        /// Returns an array copy of the range.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public T[] this[Range range]
        {
            get
            {
                // The range is resolved against the length, but positions past the end wrap. With
                // length 5, range 3..7 returns elements 3, 4, 0, 1.
                var offL = GetOffsetAndLength(range, backing.Length);
                var array = new T[offL.Length];

                int j = 0;
                for (int i = offL.Offset; i < offL.Offset + offL.Length; i++)
                {
                    array[j++] = this[i];
                }
                
                return array;
            }
        }

        /// <summary>
        /// Gets the correct indices for looping.
        /// </summary>
        /// <param name="memory"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        /// <exception cref="Exception"></exception>
        public static (Memory<T> part_1, Memory<T> part_2) Loop(Memory<T> memory, int index, int count)
        {
            // Splits a window into the part up to the end and the wrapped head. With length 8,
            // index 6 and count 4, part_1 is 6..8 and part_2 is 0..2.
            if(count > memory.Length)
            {
                throw new NotImplementedException("This method doesn't support looping more than the length of the memory.");
            }
            var part_1 = memory.Slice(index, Math.Min(count, memory.Length - index));
            var part_2 = memory.Slice(0, Math.Max(0, index + count - memory.Length));

            if ((part_1.Length + part_2.Length) != count)
                throw new Exception("Internal error, looping access range invalid.");

            return new (part_1, part_2);
        }



        //Function taken from .NET Source Code
        internal static (int Offset, int Length) GetOffsetAndLength(Range r, int length)
        {
            // Nothing checks the bounds here. An end before the start gives a negative length,
            // which makes the array allocation in the range getter throw.
            int start = r.Start.IsFromEnd ? length - r.Start.Value : r.Start.Value;
            int end = r.End.IsFromEnd ? length - r.End.Value : r.End.Value;
            return (start, end - start);
        }
    }
}
