/*
 * Binds the JSON keys "indexes" and "seed" to an integer list and a string for Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Renbelia.Allatec.Vault.Shared.Utility.Models.Exports.Nault
{
    public class Root
    {
        [JsonProperty("indexes")]
        public List<int> Indexes { get; set; }

        [JsonProperty("seed")]
        public string Seed { get; set; }
    }
}
