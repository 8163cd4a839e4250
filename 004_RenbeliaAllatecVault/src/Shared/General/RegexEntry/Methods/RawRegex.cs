/*
 * A search whose key phrase is itself a regular expression, used only after trimming and without
 * lowercasing, so case in the pattern is kept. Validation first tries to parse the pattern and
 * reports the parser's message, then adds BasicSettings' own checks with AllowedRange. No effort
 * estimate is produced for such a pattern.
 */
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry.Methods;

[DataContract]
public class RawRegex : IRegexSearch
{
    [DataMember]
    public string Name { get; set; } = "Regex";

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
    /// Fuzzy matching is not offered for a raw pattern.
    /// </summary>
    [DataMember]
    public bool AllowFuzzy { get; set; } = false;

    [DataMember]
    public bool IsFuzzy { get; set; } = false;

    public IEnumerable<string> ValidateKeyPhrase()
    {
        // A null phrase skips the parse check but still goes to BasicSettings.Validate below.
        if (KeyPhrase is not null)
        {
            string error_message = null;
            try
            {
                // Matching against an empty string forces the pattern to be parsed, and invalid
                // syntax raises ArgumentException. The message is captured first because C# does
                // not allow yield return inside a try block that has a catch clause.
                Regex.Match("", KeyPhrase.Trim());
            } catch(ArgumentException ex)
            {
                error_message = ex.Message;
            }
            if (error_message is not null)
            {
                yield return error_message;
            }
        }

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
        desc.Method = "Regex";
        desc.InputText = KeyPhrase.Trim();
        desc.Regex = KeyPhrase.Trim();
        // Both estimate fields are null because an arbitrary pattern has no fixed phrase length or
        // position count.
        desc.EtaBase = null;
        desc.EtaDigitCount = null;
        desc.RequirementsDescription = "matches regex " + desc.InputText;
        desc.Searches.Add(((IRegexSearch)this).Clone());

        return desc;
    }
}
