/*
 * Same array-of-pairs round trip for Dictionary: each entry is written as an object with Key and
 * Value, so keys need not be strings.
 */
using Newtonsoft.Json;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public class CustomDictionaryConverter<TKey, TValue> : JsonConverter
{
    /// <summary>
    /// Exact type match only; types derived from Dictionary are not claimed.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Dictionary<TKey, TValue>);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, ((Dictionary<TKey, TValue>)value).ToList());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A duplicate key in the array makes ToDictionary throw.
        return serializer.Deserialize<KeyValuePair<TKey, TValue>[]>(reader).ToDictionary(kv => kv.Key, kv => kv.Value);
    }
}
