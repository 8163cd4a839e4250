using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.ApiCache
{
    /// <summary>
    /// Persisted through data-contract serialization; LastAccessed drives eviction in
    /// ApiCacheState.
    /// </summary>
    [DataContract]
    public class ApiCacheItem
    {
        /// <summary>
        /// Raw data returned by URL.
        /// </summary>
        [DataMember]
        public string? Data { get; set; }

        [DataMember]
        public DateTime LastAccessed { get; set; }
    }
}
