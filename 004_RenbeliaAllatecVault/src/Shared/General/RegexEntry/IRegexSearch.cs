/*
 * Defines the shared contract for key-phrase search methods. Default members supply the common
 * behaviour: filtered phrase input, category by name, fitting the phrase into the free range,
 * cloning, a preview string, and creating instances from their display Name. Deserializing an
 * IRegexSearch goes through BaseConverter, which reads Name, picks the concrete type and
 * deserializes again. RegexSearchContractResolver stops the converter from applying a second time
 * to that concrete type. The Name strings compared here must equal the defaults each method class
 * assigns to Name.
 */
using Renbelia.Allatec.Vault.Utility.Regex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry;

[JsonConverter(typeof(BaseConverter))]
public interface IRegexSearch : ICloneable
{
    string Name { get; set; }

    string KeyPhrase { get; set; }

    /// <summary>
    /// Filtering applies only when DisableProtectedKeyphrase is false and AllowedCharacters is set.
    /// Each character is lowercased and kept only if it is in the allowed set. For example, with an
    /// allowed set of 'a' and 'b', "A-b!" is stored as "ab".
    /// </summary>
    public string KeyPhraseProtected
    {
        get
        {
            return KeyPhrase;
        }
        set
        {
            if (!(DisableProtectedKeyphrase || BasicSettings.AllowedCharacters == null))
            {
                StringBuilder builder = new StringBuilder();
                foreach (char c in value)
                {
                    if (BasicSettings.AllowedCharacters.Contains(char.ToLower(c)))
                    {
                        builder.Append(char.ToLower(c));
                    }
                }
                KeyPhrase = builder.ToString();
            } else
            {
                KeyPhrase = value;
            }
        }
    }
    enum SearchCategoryType
    {
        none,
        basic,
        advanced,
    }

    /// <summary>
    /// Only the three basic names and "Regex" have a category. "Has Prefix" falls through to none.
    /// </summary>
    public SearchCategoryType Category
    {
        get
        {
            if (Name == "Contains" || Name == "Starts With" || Name == "Ends With")
            {
                return SearchCategoryType.basic;
            } else if (Name == "Regex")
            {
                return SearchCategoryType.advanced;
            }
            return SearchCategoryType.none;
        }
    }

    bool UsesStartIndex { get; set; }

    int StartIndex { get; set; }

    bool UsesAllowedRange { get; set; }

    int AllowedRange { get; set; }

    BaseRegexSearchSettings BasicSettings { get; set; }

    bool DisableProtectedKeyphrase { get; set; }

    List<string> DropDownKeyPhrases { get; set; }

    bool AllowFuzzy { get; set; }

    bool IsFuzzy { get; set; }

    RegexGenDescription GetRegex();

    IEnumerable<string> ValidateKeyPhrase();

    /// <summary>
    /// Shrinks StartIndex first, then AllowedRange, one step at a time, until start plus range plus
    /// phrase length fits FreeRange. For example, with FreeRange 10, a 6-character phrase,
    /// StartIndex 3 and range 2, the total of 11 becomes 10 after one decrement. If both are
    /// already zero and the phrase alone is too long, it throws. A null phrase counts as length 0.
    /// </summary>
    public void EnsureValidRange()
    {
        while (StartIndex + AllowedRange + (KeyPhrase?.Length ?? 0) > BasicSettings.FreeRange)
        {
            if (StartIndex > 0)
            {
                StartIndex--;
            } else if (AllowedRange > 0)
            {
                AllowedRange--;
            } else
            {
                throw new Exception();
            }
        }
    }


    /// <summary>
    /// Each new search gets its own clone of the settings, so editing one search's settings does
    /// not affect the caller's. A null or empty name throws Exception, and an unknown name throws
    /// NotImplementedException.
    /// </summary>
    static IRegexSearch FromName(string name, BaseRegexSearchSettings settings)
    {
        if (!string.IsNullOrEmpty(name))
        {
            if (name == "Contains")
            {
                return new Methods.Contains() { BasicSettings = settings.Clone() };
            } else if (name == "Starts With")
            {
                return new Methods.StartsWith() { BasicSettings = settings.Clone() };
            } else if (name == "Ends With")
            {
                return new Methods.EndsWith() { BasicSettings = settings.Clone() };
            } else if (name == "Regex")
            {
                return new Methods.RawRegex() { BasicSettings = settings.Clone() };
            } else if (name == "Has Prefix")
            {
                return new Data.RegexSearch.Methods.HasPrefix() { BasicSettings = settings.Clone() };
            } else {
                throw new NotImplementedException("Regex search with name '" + name + "' is not implemented.");
            }
        }
        throw new Exception("Invalid method requested.");
    }

    /// <summary>
    /// This type-only overload uses the same names and exceptions as the overload above.
    /// BaseConverter uses it to choose which concrete class to deserialize into.
    /// </summary>
    static Type FromName(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            if (name == "Contains")
            {
                return typeof(Methods.Contains);
            }
            else if (name == "Starts With")
            {
                return typeof(Methods.StartsWith);
            }
            else if (name == "Ends With")
            {
                return typeof(Methods.EndsWith);
            }
            else if (name == "Regex")
            {
                return typeof(Methods.RawRegex);
            } else if (name == "Has Prefix")
            {
                return typeof(Data.RegexSearch.Methods.HasPrefix);
            }
            else
            {
                throw new NotImplementedException("Regex search with name '" + name + "' is not implemented.");
            }
        }
        throw new Exception("Invalid method requested.");
    }

    object ICloneable.Clone()
    {
        return Clone();
    }

    public IRegexSearch Clone()
    {
        // Uses the runtime type, so a clone keeps its concrete class. That type needs a public
        // parameterless constructor.
        IRegexSearch clone = (IRegexSearch)Activator.CreateInstance(this.GetType());

        clone.Name = Name;

        clone.KeyPhrase = KeyPhrase;
        clone.UsesStartIndex = UsesStartIndex;
        clone.StartIndex = StartIndex;
        clone.UsesAllowedRange = UsesAllowedRange;
        clone.AllowedRange = AllowedRange;
        // The settings are cloned before the list is copied. For HasPrefix this assignment can
        // reset DropDownKeyPhrases, and the copy below then restores the source's list when that
        // list is non-null.
        clone.BasicSettings = BasicSettings.Clone();
        clone.DisableProtectedKeyphrase = DisableProtectedKeyphrase;

        // A null list leaves whatever the clone's constructor set. AllowFuzzy and IsFuzzy are not
        // copied, so the clone keeps its type's defaults for them.
        if (DropDownKeyPhrases != null)
        {
            clone.DropDownKeyPhrases = new List<string>(DropDownKeyPhrases);
        }

        return clone;
    }

    /// <summary>
    /// Starts from the base preview filled with '0'. Each search then overwrites its phrase length
    /// plus AllowedRange characters, beginning at its own prefix length plus StartIndex, with the
    /// phrase followed by replacement characters. For example, prefix length 3, StartIndex 1, "xy"
    /// and range 2 replace four characters at index 4 with "xy##". Later searches overwrite earlier
    /// overlapping ones.
    /// </summary>
    public static string GetPreviewAddress(IEnumerable<IRegexSearch> searches, BaseRegexSearchSettings s, char replacement = '#')
    {
        string preview_address = s.GetBasePreview('0');
        foreach (IRegexSearch search in searches)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(search.KeyPhrase);
            for (int i = 0; i < search.AllowedRange; i++)
            {
                sb.Append(replacement);
            }
            preview_address = preview_address.Remove(search.BasicSettings.Prefix.Length + search.StartIndex, search.KeyPhrase.Length + search.AllowedRange)
                .Insert(search.BasicSettings.Prefix.Length + search.StartIndex, sb.ToString());
        }
        return preview_address;
    }
}

internal class BaseConverter : JsonConverter
{
    private static JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings() { ContractResolver = new RegexSearchContractResolver() };
    /// <summary>
    /// Matches only the interface type itself, so only members declared as IRegexSearch are routed
    /// through this converter.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return (objectType == typeof(IRegexSearch));
    }

    /// <summary>
    /// With writing disabled, Newtonsoft serializes each concrete search by its own contract, which
    /// includes the Name that ReadJson later reads.
    /// </summary>
    public override bool CanWrite { get { return false; } }

    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // The whole object is loaded first, so Name can be read before the target type is chosen.
        JObject item = JObject.Load(reader);
        Type searchObjectType = IRegexSearch.FromName(item["Name"].Value<string>());

        // The loaded object is turned back into text and read as the chosen concrete type. The
        // resolver in SpecifiedSubclassConversion keeps that second read from coming back into
        // this converter.
        if (searchObjectType == typeof(Methods.Contains))
        {
            return BetterLists.Serializer.DeserializeObject<Methods.Contains>(item.ToString(), SpecifiedSubclassConversion);
        }
        else if (searchObjectType == typeof(Methods.StartsWith))
        {
            return BetterLists.Serializer.DeserializeObject<Methods.StartsWith>(item.ToString(), SpecifiedSubclassConversion);
        }
        else if (searchObjectType == typeof(Methods.EndsWith))
        {
            return BetterLists.Serializer.DeserializeObject<Methods.EndsWith>(item.ToString(), SpecifiedSubclassConversion);
        }
        else if (searchObjectType == typeof(Methods.RawRegex))
        {
            return BetterLists.Serializer.DeserializeObject<Methods.RawRegex>(item.ToString(), SpecifiedSubclassConversion);
        }
        else if (searchObjectType == typeof(Data.RegexSearch.Methods.HasPrefix))
        {
            return BetterLists.Serializer.DeserializeObject<Data.RegexSearch.Methods.HasPrefix>(item.ToString(), SpecifiedSubclassConversion);
        }
        else
        {
            // FromName throws for any unknown name, so every type it returns is handled above.
            throw new NotImplementedException();
        }
    }

    //WriteJson unused because we always specified subclasses when serializing
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Returning null for a concrete search type stops the converter declared on the interface from
/// being applied to that type. Without this, each read would re-enter BaseConverter.
/// </summary>
internal class RegexSearchContractResolver : DefaultContractResolver
{
    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        if (typeof(IRegexSearch).IsAssignableFrom(objectType) && !objectType.IsAbstract)
        {
            return null;
        }
        return base.ResolveContractConverter(objectType);
    }
}
