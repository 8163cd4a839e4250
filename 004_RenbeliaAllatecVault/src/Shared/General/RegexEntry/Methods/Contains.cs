/*
 * A search that matches the trimmed, lowercased key phrase anywhere in the text. Validation is
 * delegated to BasicSettings with a range of zero, because the position is free. GetRegex builds
 * an unanchored pattern and estimates the effort from the character count and the number of places
 * the phrase can sit.
 */
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry.Methods;

[DataContract]
public class Contains : IRegexSearch
{
    [DataMember]
    public string Name { get; set; } = "Contains";

    [DataMember]
    public string KeyPhrase { get; set; }

    [DataMember]
    public bool UsesStartIndex { get; set; } = false;
    [DataMember]
    public int StartIndex { get; set; } = 0;

    [DataMember]
    public bool UsesAllowedRange { get; set; } = false;
    [DataMember]
    public int AllowedRange { get; set; } = 0;

    [DataMember]
    public BaseRegexSearchSettings BasicSettings { get; set; } = BaseRegexSearchSettings.Manual;

    [DataMember]
    public bool DisableProtectedKeyphrase { get; set; } = false;

    [DataMember]
    public List<string> DropDownKeyPhrases { get; set; } = null;

    /// <summary>
    /// Fuzzy matching is offered here, but GetRegex refuses fuzzy searches, so fuzzy ones must be
    /// handled elsewhere.
    /// </summary>
    [DataMember]
    public bool AllowFuzzy { get; set; } = true;

    [DataMember]
    public bool IsFuzzy { get; set; } = false;

    public IEnumerable<string> ValidateKeyPhrase()
    {
        // Zero is passed as the range because this method has no positional slack.
        foreach (string error_message in BasicSettings.Validate(KeyPhrase, 0))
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
        desc.Method = "Contains";
        desc.InputText = KeyPhrase.Trim().ToLower();
        // The leading ".*" lets the phrase appear at any position, so "abc" becomes ".*abc".
        desc.Regex = ".*" + KeyPhrase.Trim().ToLower();
        // For example, 32 characters and a 3-character phrase give 32 to the power 3, which is
        // 32768.
        desc.EtaBase = Math.Pow(BasicSettings.CharacterCount, desc.InputText.Length);
        // The positions where the phrase fits, e.g. FreeRange 52 and phrase 5 give 48.
        desc.EtaDigitCount = BasicSettings.FreeRange - desc.InputText.Length + 1;
        desc.RequirementsDescription = "contains " + desc.InputText;
        desc.Searches.Add(((IRegexSearch)this).Clone());
        return desc;
    }
}
