using BetterLists;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BetterLists
{
    /// <summary>
    /// Defines a dictionary which follows a surrogate method from a generic dictionary.
    /// </summary>
    public class SurrogateDictionary : IEnumerable<KeyValuePair<object, object>>, IEnumerable, IDisposable
    {
        /// <summary>
        /// The get method.
        /// </summary>
        Func<object, object> get;
        /// <summary>
        /// The set method.
        /// </summary>
        Action<object, object> set;

        /// <summary>
        /// The contains method.
        /// </summary>
        public Func<object, bool> contains_key;


        /// <summary>
        /// The clear method.
        /// </summary>
        public Action clear;
        /// <summary>
        /// The enumerable method.
        /// </summary>
        public Func<IEnumerable<KeyValuePair<object, object>>> enumerable;

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        SurrogateDictionary()
        { }

        /// <summary>
        /// Creates a surrogate dictionary from a given dictionary instance.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public static SurrogateDictionary Create<TKey,TValue>(IDictionary<TKey,TValue> dictionary)
        {
            // The lambdas capture the dictionary, so changes go straight through to it. A key or
            // value of the wrong type throws InvalidCastException at call time.
            return new SurrogateDictionary()
            {
                get = k => dictionary[(TKey)k],
                set = (k, v) => dictionary[(TKey)k] = (TValue)v,
                contains_key = k => dictionary.ContainsKey((TKey)k),
                clear = () => dictionary.Clear(),
                enumerable = () => Enumerate(dictionary),
            };
        }

        /// <summary>
        /// Lazy; changing the dictionary while enumerating throws from the dictionary's own
        /// enumerator.
        /// </summary>
        static IEnumerable<KeyValuePair<object, object>> Enumerate<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
        {
            foreach (var item in dictionary)
                yield return new (item.Key, item.Value);
        }

        /// <summary>
        /// Gets or sets the item corresponding to the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[object key]
        {
            get => get(key); 
            set => set(key, value); 
        }

        /// <summary>
        /// Returns whether or not the given key is contained in the dictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(object key)
        {
            return contains_key(key);
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            clear();
        }

        /// <summary>
        /// Returns the enumerator of the dictionary.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            return enumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return enumerable().GetEnumerator();
        }

        /// <summary>
        /// Drops the delegates so the wrapped dictionary is no longer referenced. Any later call
        /// throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            get = null;
            set = null;
            contains_key = null;
            clear = null;
            enumerable = null;
        }

        /// <summary>
        /// Runs on both serializing and deserializing, so every serialization attempt through these
        /// callbacks fails.
        /// </summary>
        [OnSerializing]
        [OnDeserializing]
        private void PreventSerialization(StreamingContext context)
        {
            throw new Exception($"{typeof(SurrogateDictionary)} does not support serialization.");
        }
    }

    /// <summary>
    /// Defines a dictionary which follows a surrogate method from a generic dictionary.
    /// </summary>
    /// <typeparam name="TBaseKey"></typeparam>
    public class SurrogateDictionary<TBaseKey> : IEnumerable<KeyValuePair<TBaseKey, object>>, IEnumerable, IDisposable
    {
        /// <summary>
        /// The get method.
        /// </summary>
        Func<TBaseKey, object> get;
        /// <summary>
        /// The set method.
        /// </summary>
        Action<TBaseKey, object> set;

        /// <summary>
        /// The contains method.
        /// </summary>
        public Func<TBaseKey, bool> contains_key;


        /// <summary>
        /// The clear method.
        /// </summary>
        public Action clear;
        /// <summary>
        /// The enumerable method.
        /// </summary>
        public Func<IEnumerable<KeyValuePair<TBaseKey, object>>> enumerable;



        /// <summary>
        /// Creates a surrogate dictionary from a given dictionary instance.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public static SurrogateDictionary<TBaseKey> Create<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
        {
            // Casting through object lets a TBaseKey reach TKey at runtime. It succeeds only when
            // the key's runtime type is TKey, for example when TBaseKey is object or TKey itself.
            return new SurrogateDictionary<TBaseKey>()
            {
                get = k => dictionary[(TKey)(object)k],
                set = (k, v) => dictionary[(TKey)(object)k] = (TValue)v,
                contains_key = k => dictionary.ContainsKey((TKey)(object)k),
                clear = () => dictionary.Clear(),
                enumerable = () => Enumerate(dictionary),
            };
        }

        private SurrogateDictionary()
        { }

        static IEnumerable<KeyValuePair<TBaseKey, object>> Enumerate<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
        {
            foreach (var item in dictionary)
                yield return new((TBaseKey)(object)item.Key!, item.Value!);
        }

        /// <summary>
        /// Gets or sets the item corresponding to the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[TBaseKey key]
        {
            get => get(key);
            set => set(key, value);
        }

        /// <summary>
        /// Returns whether or not the given key is contained in the dictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(TBaseKey key)
        {
            return contains_key(key);
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            clear();
        }

        /// <summary>
        /// Returns the enumerator of the dictionary.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<TBaseKey, object>> GetEnumerator()
        {
            return enumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return enumerable().GetEnumerator();
        }

        /// <summary>
        /// Same as the non-generic form: later calls throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            get = null;
            set = null;
            contains_key = null;
            clear = null;
            enumerable = null;
        }

        [OnSerializing]
        [OnDeserializing]
        private void PreventSerialization(StreamingContext context)
        {
            throw new Exception($"{typeof(SurrogateDictionary)} does not support serialization.");
        }
    }
}
