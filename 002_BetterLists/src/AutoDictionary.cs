using System.Collections.Generic;

namespace BetterLists
{
    public static class AutoDictionary
    {
        /// <summary>
        /// A non-generic holder lets the type arguments be inferred from kvps instead of written
        /// out.
        /// </summary>
        public static AutoDictionary<TKey, TValue> Create<TKey, TValue>(IEnumerable<KeyValuePair<TKey, TValue>> kvps)
        { return new AutoDictionary<TKey, TValue>(kvps); }
    }
}

namespace BetterLists
{
    /// <summary>
    /// A dictionary whose indexer adds on set and gives the default value for a missing key
    /// instead of throwing, so components can be bound into it by @ref before they exist.
    /// </summary>
    public class AutoDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public AutoDictionary() { }
        public AutoDictionary(IEnumerable<KeyValuePair<TKey, TValue>> kvps) : base(kvps) { }

        public new TValue this[TKey key]
        {
            get { return TryGetValue(key, out var value) ? value : default; }
            set { base[key] = value; }
        }
    }
}
