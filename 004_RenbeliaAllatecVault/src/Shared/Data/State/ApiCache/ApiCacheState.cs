/*
 * Caches URL response bodies in memory, keyed by URL, using one HTTP client shared by every
 * instance. Get returns the cached body or fetches and stores it, stamps its access time, trims
 * the least recently accessed entries once the count passes 1000, and can wrap the body as a
 * base64 SVG data URI.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.Data.State.ApiCache
{
    public class ApiCacheState
    {
        private static HttpClient client = new();
        public ConcurrentDictionary<string, ApiCacheItem> _cache { get; set; } = new();

        private const int _MAX_ITEM_COUNT = 1000;

        public async Task<string?> Get(string url, bool base_64 = false)
        {
            if (!_cache.TryGetValue(url, out var item))
            {
                var response = await client.GetAsync(url);

                // A failed response is never cached, so a later call for the same URL sends the
                // request again.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                item = new ApiCacheItem
                {
                    Data = await response.Content.ReadAsStringAsync(),
                };
                _cache.TryAdd(url, item);
            }

            item.LastAccessed = DateTime.UtcNow;

            var count = _cache.Count;
            if (count > _MAX_ITEM_COUNT)
            {
                try
                {
                    // Removes the least recently accessed entries first and checks the count after
                    // each removal. With 1001 entries, three are removed before the loop stops,
                    // leaving 998.
                    foreach (var pair in _cache.OrderBy(x => x.Value.LastAccessed).ToList())
                    {
                        _cache.TryRemove(pair);

                        if (count-- < _MAX_ITEM_COUNT)
                        {
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // If ordering or removal throws, the whole cache is dropped and refills on
                    // later calls.
                    _cache.Clear();
                }
            }

            if (base_64)
            {
                var string_bytes = Encoding.UTF8.GetBytes(item.Data);
                var string_64 = Convert.ToBase64String(string_bytes);
                return "data:image/svg+xml;base64," + string_64;
            }
            else
            {
                return item.Data;
            }
        }
    }
}
