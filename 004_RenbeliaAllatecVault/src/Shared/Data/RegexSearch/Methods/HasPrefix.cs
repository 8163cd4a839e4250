/*
 * Describes a search that matches the key phrase at one exact offset from the start of the text
 * and turns it into a RegexGenDescription. It relies on IRegexSearch's default members for
 * cloning, range fitting and creation by name. Assigning BasicSettings can reset the dropdown
 * choices, so the order in which properties are set matters. Unlike the other methods, it checks
 * only that the phrase is not blank, and it neither trims nor lowercases the phrase.
 */
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.RegexSearch.Methods;

[DataContract]
public class HasPrefix : IRegexSearch
{
    [DataMember]
    public string Name { get; set; } = "Has Prefix";

    [DataMember]
    public string KeyPhrase { get; set; } = "ban_1";

    /// <summary>
    /// Yields at most one message. BasicSettings is not consulted, so allowed characters and length
    /// are not checked here.
    /// </summary>
    public IEnumerable<string> ValidateKeyPhrase()
    {
        if(string.IsNullOrWhiteSpace(KeyPhrase))
        {
            yield return "Prefix cannot be left empty.";
        }
    }

    public RegexGenDescription GetRegex()
    {
        // A fuzzy search has no single pattern, so this throws before any description is built.
        if (IsFuzzy)
        {
            throw new Exception("Can't get Regex of a fuzzy match search.");
        }
        RegexGenDescription desc = new RegexGenDescription();
        desc.Method = "Has Prefix";
        desc.InputText = KeyPhrase;

        // The triple brace emits a literal brace around the value. For example, StartIndex 2 with
        // "ban_1" gives "^.{2,2}ban_1": exactly two characters and then the phrase. Unlike
        // StartsWith, the settings prefix length is not added and AllowedRange is ignored.
        desc.Regex = $"^.{{{StartIndex},{StartIndex}}}{KeyPhrase}";

        // These estimate figures are fixed (2 to the power 1 and one digit) whatever the phrase
        // is.
        desc.EtaBase = Math.Pow(2, 1);
        desc.EtaDigitCount = 1;
        desc.RequirementsDescription = "has prefix " + desc.InputText;
        // The cast is needed because the default Clone lives on the interface. The copy keeps
        // later edits to this object out of the description.
        desc.Searches.Add(((IRegexSearch)this).Clone());
        return desc;
    }

    [DataMember]
    public bool UsesStartIndex { get; set; } = false;
    [DataMember]
    public int StartIndex { get; set; } = 0;

    [DataMember]
    public bool UsesAllowedRange { get; set; } = false;
    [DataMember]
    public int AllowedRange { get; set; } = 0;

    /// <summary>
    /// This backing field lets the setter below react to each assignment.
    /// </summary>
    BaseRegexSearchSettings base_regex_settings_backing;
    [DataMember]
    public BaseRegexSearchSettings BasicSettings 
    { 
        get
        {
            return base_regex_settings_backing;
        }
        set
        {
            base_regex_settings_backing = value;
            // A null value is stored without change. Only a non-null nano target replaces the
            // list, so assigning BasicSettings after DropDownKeyPhrases discards that list.
            if(value is not null)
            {
                if(value.TargetStructure == BaseRegexSearchSettings.IntendedTargetStructure.nano)
                {
                    DropDownKeyPhrases = new List<string>{"ban_1", "ban_3"};
                }
            }
        } 
    }

    /// <summary>
    /// Defaults to true here, unlike the other methods, so KeyPhraseProtected stores input for this
    /// method unfiltered.
    /// </summary>
    [DataMember]
    public bool DisableProtectedKeyphrase { get; set; } = true;

    [DataMember]
    public List<string> DropDownKeyPhrases { get; set; } = new List<string>{"ban_1", "ban_3"};

    [DataMember]
    public bool AllowFuzzy { get; set; } = false;

    [DataMember]
    public bool IsFuzzy { get; set; } = false;
}
