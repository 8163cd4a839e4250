/*
 * Defines the common base for new vault item arguments and a per-query store for vanity generator
 * results. NewVaultItemArgs gives every account type a description-building ToVaultItem, title
 * preview names, and a dispatch from item type to the matching TitleOptions. VanityGenResults
 * keeps, for each VanityQuery, a concurrent set of generated entries, raises OnAdd for each new
 * one and reports when a group reaches MaxEntries. For JSON, BaseConverter reads the stored T_ tag
 * to pick the concrete generic subclass, and results_save flattens the nested dictionaries into
 * arrays of tuples and rebuilds them on load.
 */
using Bip39Fast.RecoveryCore;
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity
{
    [DataContract]
    public abstract class NewVaultItemArgs : EventArgs
    {
        /// <summary>
        /// Wraps the password, text description and hint into a VaultItemDescription built from
        /// these args, then hands it to the subclass's own ToVaultItem.
        /// </summary>
        public VaultItem ToVaultItem(string password = null, string text_description = null, string password_hint = null)
        {
            return ToVaultItem(new VaultItemDescription(this, password, text_description, password_hint));
        }

        [DataMember]
        public abstract VanityQuery Vanity { get; set; }

        [DataMember]
        public abstract VaultCategory? Category { get; }

        [DataMember]
        public abstract VaultItemType? SubCategory { get; }

        [DataMember]
        public abstract bool PreviewEnabled { get; }

        [DataMember]
        public DateTime DateAdded { get; set; }

        [DataMember]
        public abstract string Name { get; set; }

        public enum TitlePreviewType
        {
            Default,
            full_public_address,
            address_preview,
            masked,
            masked_with_prefix,
            /// <summary>
            /// An alias with the same value as address_preview, so it maps to the same dictionary
            /// key and the same "Address Preview" label.
            /// </summary>
            short_public_address = address_preview
        }

        public static string TitlePreviewTypeToString(TitlePreviewType type)
        {
            switch (type)
            {
                case TitlePreviewType.Default:
                    return "Default";
                case TitlePreviewType.full_public_address:
                    return "Full Public Address";
                case TitlePreviewType.address_preview:
                    return "Address Preview";
                case TitlePreviewType.masked:
                    return "Masked";
                case TitlePreviewType.masked_with_prefix:
                    return "Masked With Prefix";
                default:
                    // Any integer cast to this enum outside the five defined values ends here.
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Only Banano and Nano addresses have title options; every other item type throws
        /// NotSupportedException.
        /// </summary>
        public static Dictionary<TitlePreviewType, string> TitleOptions(string public_address, VaultItemType type)
        {
            switch (type)
            {
                case VaultItemType.Banano_Address:
                    return NewBananoAccountArgs.TitleOptions(public_address);
                case VaultItemType.Nano_Address:
                    return NewNanoAccountArgs.TitleOptions(public_address);
                default:
                    throw new System.NotSupportedException();
            }
        }

        public abstract string GetPreview();

        public abstract VaultItem ToVaultItem(VaultItemDescription desc);
    }

        /// <summary>
        /// Deserializing through the base type goes through BaseConverter, which needs the T_ tag
        /// to choose between the Nano and Banano subclasses.
        /// </summary>
        [JsonConverter(typeof(BaseConverter))]
        [DataContract]
        public abstract class VanityGenResults
        {
            /// <summary>
            /// Raised by Add only when an entry was newly inserted, never for a duplicate.
            /// </summary>
            public EventHandler<NewVaultItemArgs> OnAdd;

            public enum TType
            {
                new_nano, new_banano
            }

            /// <summary>
            /// A soft limit: Add still inserts past it and only reports through its full flag.
            /// </summary>
            [DataMember]
            public int MaxEntries { get; set; } = 200;

            [DataMember]
            public abstract TType T_ { get; set; }

        public abstract bool Remove(VanityQuery vanity, NewVaultItemArgs entry);

        public abstract bool TryRemoveGroup(VanityQuery vanity);

        public abstract bool TryAddGroup(VanityQuery vanity);

        public abstract List<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>> GetAll();

        public abstract List<NewVaultItemArgs> GetResults(VanityQuery vanity);

        public abstract void ClearGroup(VanityQuery vanity);

        public abstract void Add(NewVaultItemArgs item, out bool full);

            /// <summary>
            /// Maps an item type to the matching typed store; types other than Nano and Banano
            /// addresses throw.
            /// </summary>
            public static VanityGenResults FromTarget(VaultItemType item_type)
            {
                switch (item_type)
                {
                    case VaultItemType.Nano_Address:
                        return new VanityGenResults<Data.State.Vanity.NewVaultItems.NewNanoAccountArgs>();
                    case VaultItemType.Banano_Address:
                        return new VanityGenResults<NewBananoAccountArgs>();
                    default:
                        throw new System.Exception($"{nameof(VanityGenResults)}: Target {item_type} not implemented in this method yet.");
                }
            }
        }

        internal class VanityGenResultsContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                // Returning no converter for concrete subclasses lets ReadJson deserialize
                // VanityGenResults<T> with the default contract instead of being handed back to
                // BaseConverter.
                if (typeof(VanityGenResults).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                    return null;
                return base.ResolveContractConverter(objectType);
            }
        }

        internal class BaseConverter : JsonConverter
        {
            /// <summary>
            /// Shared by every ReadJson call; its resolver is what keeps the nested deserialization
            /// from using this converter again.
            /// </summary>
            private static JsonSerializerSettings SpecifiedSubclassConversion = new Newtonsoft.Json.JsonSerializerSettings() { ContractResolver = new VanityGenResultsContractResolver() };

            public override bool CanConvert(Type objectType)
            {
                // Matches only the abstract base type, not the generic subclasses.
                return objectType == typeof(VanityGenResults);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject jo = JObject.Load(reader);
                // T_ must be present as an integer; 0 selects Nano and 1 selects Banano, a missing
                // tag throws while reading it, and other numbers throw a plain Exception.
                switch ((VanityGenResults.TType)jo["T_"].Value<int>())
                {
                    case VanityGenResults.TType.new_nano:
                        // The whole object is re-serialized to text and read again as the chosen
                        // subclass, so its properties, including results_save, are filled by the
                        // default rules.
                        return BetterLists.Serializer.DeserializeObject<VanityGenResults<NewNanoAccountArgs>>(jo.ToString(), SpecifiedSubclassConversion);
                    case VanityGenResults.TType.new_banano:
                        return BetterLists.Serializer.DeserializeObject<VanityGenResults<NewBananoAccountArgs>>(jo.ToString(), SpecifiedSubclassConversion);
                    default:
                        throw new Exception();
                }
            }

            /// <summary>
            /// Writing is left to the default serializer, so WriteJson is never reached in normal
            /// use.
            /// </summary>
            public override bool CanWrite => false;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class VanityGenResults<T> : VanityGenResults where T : NewVaultItemArgs
        {
            /// <summary>
            /// The only JSON member of this opt-in class; the getter snapshots each query and its
            /// entries into an array of query and entry tuples, because the concurrent dictionaries
            /// themselves are not serialized.
            /// </summary>
            [JsonProperty]
            public Tuple<VanityQuery, Tuple<T, object>[]>[] results_save { get => 
                    results.Select(r =>
                    {
                        return new Tuple<VanityQuery, Tuple<T, object>[]>(r.Key, r.Value.Select(v => new Tuple<T, object>(v.Key, v.Value)).ToArray());

                    }).ToArray();

                set
                {
                    // Rebuilds the groups in order; a repeated query in the array throws
                    // ArgumentException from Dictionary.Add, while a repeated entry inside one
                    // group is silently dropped by TryAdd.
                    var result = new Dictionary<VanityQuery, ConcurrentDictionary<T, object>>();
                    for (int i = 0; i < value.Length; i++)
                    {
                        var dic = new ConcurrentDictionary<T, object>();
                        result.Add(value[i].Item1, dic);
                        foreach (var item in value[i].Item2)
                            dic.TryAdd(item.Item1, item.Item2);
                    }
                    results = new ConcurrentDictionary<VanityQuery, ConcurrentDictionary<T, object>>(result);
                }
            }

            /// <summary>
            /// Maps each query to a concurrent dictionary whose keys are the entries; the value
            /// slot holds the entry again and is not otherwise read here.
            /// </summary>
            ConcurrentDictionary<VanityQuery, ConcurrentDictionary<T, object>> results { get; set; }

            public VanityGenResults()
            {
                results = new ConcurrentDictionary<VanityQuery, ConcurrentDictionary<T, object>>();
                // Any T other than NewBananoAccountArgs is tagged as Nano, which is the tag
                // ReadJson later relies on.
                T_ = typeof(T) == typeof(NewBananoAccountArgs) ? TType.new_banano : TType.new_nano;
            }

            public override TType T_ { get; set; }

            /// <summary>
            /// Builds a new list from the current groups, so later adds or removals of groups do
            /// not change the returned list.
            /// </summary>
            public override List<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>> GetAll()
            {
                var list = new List<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>();
                foreach (var item in results)
                    list.Add(new KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>(item.Key, SurrogateDictionary<NewVaultItemArgs>.Create(item.Value)));
                return list;
            }

            public override List<NewVaultItemArgs> GetResults(VanityQuery vanity)
            {
                var r = new List<NewVaultItemArgs>();
                // An unknown query gives an empty list rather than null or an exception.
                if (results.TryGetValue(vanity, out var args))
                {
                    r.AddRange(args.Keys);
                }
                return r;
            }

            public override bool TryRemoveGroup(VanityQuery vanity)
            {
                return results.TryRemove(vanity, out _);
            }

            public override bool TryAddGroup(VanityQuery vanity)
            {
                return results.TryAdd(vanity, new ConcurrentDictionary<T, object>());
            }

            public override void ClearGroup(VanityQuery vanity)
            {
                // Empties the group but keeps its query key, unlike TryRemoveGroup, which deletes
                // both; an unknown query is ignored.
                if (results.TryGetValue(vanity, out var entries))
                {
                    entries.Clear();
                }
            }

            public override bool Remove(VanityQuery vanity, NewVaultItemArgs entry)
            {
                if (results.TryGetValue(vanity, out var queries))
                {
                    // The entry is cast to T, so passing args of another account type throws
                    // InvalidCastException instead of returning false.
                    return queries.TryRemove((T)entry, out var r);
                }

                return false;
            }

            public override void Add(NewVaultItemArgs r, out bool full)
            {
                if (!results.TryGetValue(r.Vanity, out var queries))
                {
                    // If another thread adds the same group between the lookup and TryAdd, TryAdd
                    // fails but the following TryGetValue still returns the group that won, so
                    // both threads end up using one dictionary.
                    results.TryAdd(r.Vanity, new ConcurrentDictionary<T, object>());
                    results.TryGetValue(r.Vanity, out queries);
                }    
                    
                // Entries already present, by T's equality, are not added again, and OnAdd is then
                // skipped.
                if (queries.TryAdd((T)r, r))
                    OnAdd?.Invoke(this, r);

                // With the default MaxEntries of 200, the add that brings a group to 200 entries
                // sets full to true, as does every later add to that group.
                full = queries.Count >= MaxEntries;
            }
        }

}
