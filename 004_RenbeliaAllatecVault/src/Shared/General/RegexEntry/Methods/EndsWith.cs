/*
 * A search that places the key phrase near the end of the text. StartIndex and AllowedRange are
 * counted backwards from the end. Validation passes AllowedRange to BasicSettings, and GetRegex
 * builds an end-anchored pattern from the trimmed, lowercased phrase with the same effort base as
 * the other fixed-phrase methods.
 */
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry.Methods;

[DataContract]
public class EndsWith : IRegexSearch
{
    [DataMember]
    public string Name { get; set; } = "Ends With";

    [DataMember]
    public string KeyPhrase { get; set; }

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
        // AllowedRange is passed so validation can account for the extra trailing characters.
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
        desc.Method = "Ends With";
        desc.InputText = KeyPhrase.Trim().ToLower();
        // For example, "abc" with StartIndex 2 and range 3 gives ".*abc.{2,5}$", meaning the
        // phrase is followed by 2 to 5 characters before the end.
        desc.Regex = $".*{KeyPhrase.Trim().ToLower()}.{{{StartIndex},{StartIndex + AllowedRange}}}$";
        desc.EtaBase = Math.Pow(BasicSettings.CharacterCount, desc.InputText.Length);
        // Unlike Contains, this count does not depend on the phrase length.
        desc.EtaDigitCount = BasicSettings.FreeRange + 1;
        desc.RequirementsDescription = "ends with " + desc.InputText;
        desc.Searches.Add(((IRegexSearch)this).Clone());
        return desc;
    }
}
