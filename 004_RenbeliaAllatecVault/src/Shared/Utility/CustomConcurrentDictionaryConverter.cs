/*
 * Newtonsoft.Json converter that writes a ConcurrentDictionary as a JSON array of Key/Value
 * objects instead of a JSON object. It reads such an array back into a new ConcurrentDictionary.
 * Writing pairs keeps non-string keys intact.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace Renbelia.Allatec.Vault.Shared.Utility;

internal class CustomConcurrentDictionaryConverter<TKey, TValue> : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ConcurrentDictionary<TKey, TValue>);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, ((ConcurrentDictionary<TKey, TValue>)value).ToList());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // ToDictionary throws on a duplicate key in the array before the concurrent dictionary is
        // built.
        return new ConcurrentDictionary<TKey, TValue>(serializer.Deserialize<KeyValuePair<TKey, TValue>[]>(reader).ToDictionary(kv => kv.Key, kv => kv.Value));
    }
}
