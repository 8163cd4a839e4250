/*
 * Small extension helpers that turn a (key, val) tuple into a KeyValuePair and hand arrays or
 * Memory ranges to LoopingAccess.
 */
using System;
using System.Collections.Generic;

namespace BetterLists
{
    public static class ValueTupleExtensions
    {
        public static KeyValuePair<TKey, TValue> ToKVP<TKey, TValue>(this (TKey key, TValue val) me)
        { return new KeyValuePair<TKey, TValue>(me.key, me.val); }
        public static LoopingAccess<T> Looping<T>(this T[] array)
        {
            return new LoopingAccess<T>(array);
        }
        /// <summary>
        /// Returns the Before and After parts that LoopingAccess.Loop gives for count items
        /// starting at index.
        /// </summary>
        public static (Memory<T> Before, Memory<T> After) Looping<T>(this Memory<T> memory, int index, int count)
        {
            return LoopingAccess<T>.Loop(memory, index, count);
        }
    }
}
