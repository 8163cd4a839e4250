/*
 * A search that places the key phrase after the settings prefix plus StartIndex, with up to
 * AllowedRange extra characters in between. Validation passes AllowedRange to BasicSettings.
 * GetRegex anchors the trimmed, lowercased phrase at that offset and estimates the effort like the
 * other fixed-phrase methods.
 */
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry.Methods;

[DataContract]
public class StartsWith : IRegexSearch
{
    [DataMember]
    public string Name { get; set; } = "Starts With";

    [DataMember]
    public string KeyPhrase { get; set; }

    /// <summary>
    /// Both position flags are true here and in EndsWith, whose patterns use StartIndex and
    /// AllowedRange. Contains and RawRegex leave both flags false.
    /// </summary>
    [DataMember]
    public bool UsesStartIndex { get; set; } = true;
    [DataMember]
    public int StartIndex { get; set; } = 0;

    [DataMember]
    public bool UsesAllowedRange { get; set; } = true;
    [DataMember]
    public int AllowedRange { get; set; } = 0;

    [DataMember]
    public BaseRegexSearchSettings BasicSettings { get; set; } = BaseRegexSearchSettings.Manual;

    [DataMember]
    public bool DisableProtectedKeyphrase { get; set; } = false;

    [DataMember]
    public List<string> DropDownKeyPhrases { get; set; } = null;

    [DataMember]
    public bool AllowFuzzy { get; set; } = true;

    [DataMember]
    public bool IsFuzzy { get; set; } = false;

    public IEnumerable<string> ValidateKeyPhrase()
    {
        foreach (string error_message in BasicSettings.Validate(KeyPhrase, AllowedRange))
        {
            yield return error_message;
        }
        yield break;
    }

    public RegexGenDescription GetRegex()
    {
        if (IsFuzzy)
        {
            throw new Exception("Can't get Regex of a fuzzy match search.");
        }
        RegexGenDescription desc = new RegexGenDescription();
        desc.Method = "Starts With";
        desc.InputText = KeyPhrase.Trim().ToLower();
        // The offset includes the prefix, unlike HasPrefix. For example, prefix length 4,
        // StartIndex 1, range 2 and "abc" give "^.{5,7}abc".
        desc.Regex = $"^.{{{StartIndex + BasicSettings.Prefix.Length},{StartIndex + BasicSettings.Prefix.Length + AllowedRange}}}{KeyPhrase.Trim().ToLower()}";
        desc.EtaBase = Math.Pow(BasicSettings.CharacterCount, desc.InputText.Length);
        // As in EndsWith, the count is FreeRange plus one whatever the phrase length.
        desc.EtaDigitCount = BasicSettings.FreeRange + 1;
        desc.RequirementsDescription = "starts with " + desc.InputText;
        desc.Searches.Add(((IRegexSearch)this).Clone());
        return desc;
    }
}
