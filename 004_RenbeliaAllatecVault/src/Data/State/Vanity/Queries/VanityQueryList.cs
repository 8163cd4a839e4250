using Renbelia.Allatec.Vault.Shared.Utility;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace Renbelia.Allatec.Vault.Data.State.Vanity.Queries
{
    /// <summary>
    /// Only members marked JsonProperty are serialized, so the private dictionary is saved while
    /// the helper methods are not.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VanityQueryList
    {
        // ConcurrentDictionary is a value does not exist concurrent hashset.
        [JsonProperty]
        [JsonConverter(typeof(CustomConcurrentDictionaryConverter<VanityQuery, object>))]
        private ConcurrentDictionary<VanityQuery, object> data { get; set; } = new();
        public VanityQueryList() { }

        /// <summary>
        /// Duplicates with the same regex are skipped silently.
        /// </summary>
        public VanityQueryList(IEnumerable<VanityQuery> items)
        {
            foreach (var t in items)
                TryAdd(t);
        }

        /// <summary>
        /// Returns true if the element was found and removed.
        /// False if it was not found.
        /// </summary>
        public bool TryRemove(VanityQuery item) => data.TryRemove(item, out _);

        /// <summary>
        /// Adds, and returns true if added, or returns false if already existing.
        /// </summary>
        public bool TryAdd(VanityQuery vanity) => data.TryAdd(vanity, null!);

        public void Clear() => data.Clear();

        /// <summary>
        /// Keys returns a snapshot, so callers can enumerate it while workers remove entries.
        /// </summary>
        public IEnumerable<VanityQuery> View() => data.Keys;
    }
}
