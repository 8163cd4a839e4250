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
