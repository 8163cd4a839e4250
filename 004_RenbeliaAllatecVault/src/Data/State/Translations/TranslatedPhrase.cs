/*
 * Maps language names to the text of one phrase. The map is exposed both as the serializable
 * Translations member and as an IDictionary, so collection initializers and lookups work on the
 * phrase directly. Every interface member casts Translations to IDictionary and forwards to it, so
 * duplicate, missing and null keys behave as they do for Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Data.State.Translations
{
    [DataContract]
    public class TranslatedPhrase : IDictionary<string, string>
    {
        /// <summary>
        /// Only this dictionary is marked DataMember. Replacing it through the setter swaps the
        /// store that every other member forwards to.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Reading a language that is not present throws KeyNotFoundException. Setting one adds it
        /// or overwrites the existing text.
        /// </summary>
        public string this[string key] { get => ((IDictionary<string, string>)Translations)[key]; set => ((IDictionary<string, string>)Translations)[key] = value; }

        public ICollection<string> Keys => ((IDictionary<string, string>)Translations).Keys;

        public ICollection<string> Values => ((IDictionary<string, string>)Translations).Values;

        public int Count => ((IDictionary<string, string>)Translations).Count;

        public bool IsReadOnly => ((IDictionary<string, string>)Translations).IsReadOnly;

        /// <summary>
        /// Throws ArgumentException when the language is already present, so a repeated language in
        /// a collection initializer fails.
        /// </summary>
        public void Add(string key, string value)
        {
            ((IDictionary<string, string>)Translations).Add(key, value);
        }

        public void Add(KeyValuePair<string, string> item)
        {
            ((IDictionary<string, string>)Translations).Add(item);
        }

        public void Clear()
        {
            ((IDictionary<string, string>)Translations).Clear();
        }

        /// <summary>
        /// Matches the key and the value together, not the key alone.
        /// </summary>
        public bool Contains(KeyValuePair<string, string> item)
        {
            return ((IDictionary<string, string>)Translations).Contains(item);
        }

        public bool ContainsKey(string key)
        {
            return ((IDictionary<string, string>)Translations).ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            ((IDictionary<string, string>)Translations).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ((IDictionary<string, string>)Translations).GetEnumerator();
        }

        public bool Remove(string key)
        {
            return ((IDictionary<string, string>)Translations).Remove(key);
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            return ((IDictionary<string, string>)Translations).Remove(item);
        }

        /// <summary>
        /// Use this for lookups that may miss; when it returns false, value is the default.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
            return ((IDictionary<string, string>)Translations).TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)Translations).GetEnumerator();
        }
    }
}
