/*
 * Holds the serializable settings for a search over strings of TotalLength characters that begin
 * with Prefix and draw on AllowedCharacters, plus two preset factories. Derived properties compute
 * the space left after the prefix and an alternation pattern from the character set. Validate
 * checks a phrase against these limits, and Clone copies the four data members so a preset can be
 * changed without touching its source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.General.RegexEntry;

[DataContract]
public class BaseRegexSearchSettings : ICloneable
{
    [DataMember]
    public string AllowedCharacters { get; set; }

    [DataMember]
    public int TotalLength { get; set; }

    [DataMember]
    public string Prefix { get; set; }

    [DataMember]
    public IntendedTargetStructure TargetStructure { get; set; }

    /// <summary>
    /// These are recomputed on each read and need AllowedCharacters and Prefix to be non-null; for
    /// the Banano preset, FreeRange and MaxIndex are both 64 - 5 = 59.
    /// </summary>
    public int CharacterCount => AllowedCharacters.Length;
    public int FreeRange => TotalLength - Prefix.Length;
    public int MinIndex => 0;
    public int MaxIndex => TotalLength - Prefix.Length;

    public string AllowedCharactersRegex
    {
        get
        {
            if (AllowedCharacters is null)
                return null;

            StringBuilder builder = new StringBuilder();

            // For "abc" each pass prepends a bar, giving "|a|b|c", and removing the first
            // character leaves "a|b|c".
            foreach (char c in AllowedCharacters)
            {
                builder.Append('|');
                builder.Append(c);
            }

            builder.Remove(0, 1);
            return builder.ToString();
        }
    }


    public IEnumerable<string> AllOptions(IEnumerable<IRegexSearch> existing)
    {
        yield return "Contains";
        yield return "Starts With";
        yield return "Ends With";
        yield return "Has Prefix";
    }


    /// <summary>
    /// Pads the prefix with filler up to TotalLength, so "ban_1" with length 64 gets 59 fillers; a
    /// prefix already at or past TotalLength comes back alone.
    /// </summary>
    public string GetBasePreview(char filler = '0')
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(Prefix);

        for (int i = Prefix.Length; i < TotalLength; i++)
            builder.Append(filler);

        return builder.ToString();
    }


    /// <summary>
    /// Each access builds a new instance, so edits to the result never reach later presets.
    /// </summary>
    public static BaseRegexSearchSettings Manual =>
        new BaseRegexSearchSettings
        {
            AllowedCharacters = "13456789abcdefghijkmnopqrstuwxyz",
            TotalLength = 64,
            Prefix = "",
            TargetStructure = IntendedTargetStructure.manual
        };

    public static BaseRegexSearchSettings Banano =>
        new BaseRegexSearchSettings
        {
            AllowedCharacters = "13456789abcdefghijkmnopqrstuwxyz",
            TotalLength = 64,
            Prefix = "ban_1",
            TargetStructure = IntendedTargetStructure.nano
        };

    public enum IntendedTargetStructure
    {
        manual,
        nano
    }


    /// <summary>
    /// Collects every problem rather than stopping at the first one. The length check counts
    /// phrase, prefix and additional_space together (3 + 5 + 2 = 10 of 64 under Banano). Each
    /// disallowed character gets its own message, once per occurrence, and a null AllowedCharacters
    /// skips that check.
    /// </summary>
    public IEnumerable<string> Validate(string characters, int additional_space)
    {
        if (string.IsNullOrEmpty(characters))
        {
            yield return "Phrase cannot be empty.";
            yield break;
        }

        if (characters.Length + Prefix.Length + additional_space > TotalLength)
            yield return "Phrase is too long.";

        if (AllowedCharacters is null)
            yield break;


        for (int i = 0; i < characters.Length; i++)
            if (!AllowedCharacters.Contains(characters[i]))
                yield return $"The character \"{characters[i]}\" is not allowed.";
    }


    object ICloneable.Clone()
    {
        return this.Clone();
    }


    public BaseRegexSearchSettings Clone()
    {
        return new BaseRegexSearchSettings()
        {
            AllowedCharacters = AllowedCharacters,
            TotalLength = TotalLength,
            Prefix = Prefix,
            TargetStructure = TargetStructure
        };
    }
}
