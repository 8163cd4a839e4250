/*
 * Holds one serializable payload together with a list of flags, where each flag is a string list
 * keyed by its first element and any later elements are its arguments. Every constructor adds
 * flags through AddFlag, which rejects empty, blank-keyed or duplicate-keyed flags. HasFlag,
 * GetFlag and RemoveFlag match on the key alone. VaultItemDataFlags builds these arrays, with the
 * key first and parameters after it.
 */
using System.Runtime.Serialization;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vault;


[DataContract]
public class VaultItemData : ICloneable
{
    object ICloneable.Clone() =>  Clone();
    public VaultItemData(){}
    public VaultItemData(object data)
    {
        Data = data;
    }
    /// <summary>
    /// A null flags argument adds nothing. Each supplied flag passes through AddFlag, so a repeated
    /// key throws part-way and leaves the earlier flags in place.
    /// </summary>
    public VaultItemData(object data, IEnumerable<string[]>? flags = null)
    {
        Data = data;
        if(flags != null)
            foreach (var f in flags)
            {
                AddFlag(f);
            }
    }
    /// <summary>
    /// Casts the params array so the call goes to the IEnumerable constructor rather than back into
    /// this one.
    /// </summary>
    public VaultItemData(object data, params string[][] flags) : this(data, (IEnumerable<string[]>)flags) { }
    [DataMember]
    public object Data { get; set; }
    [DataMember]
    public List<List<string>> Flags { get; set; } = new List<List<string>>();
    public void AddFlag(IEnumerable<string> flag_c)
    {
        // The collection is enumerated several times (Any, First, ToList), so it should yield the
        // same items on each pass.
        if (!flag_c.Any()) throw new Exception("Attempted to add an empty collection of flags.");
        if (string.IsNullOrWhiteSpace(flag_c.First())) throw new Exception("First value of flag collection cannot be empty.");
        // Only keys are compared. Adding AllowClearReplace("x") when AllowClear is already present
        // throws, because both start with "AllowClear_FLAG".
        foreach (var f in Flags)
            if (f.First() == flag_c.First())
                throw new Exception("Attempted to add duplicate flag.");

        Flags.Add(flag_c.ToList());
    }
    /// <summary>
    /// When no flag has this key, First throws InvalidOperationException instead of returning
    /// false.
    /// </summary>
    bool RemoveFlag(string flag) => Flags.Remove(Flags.Where(f => f.First() == flag).First());
    /// <summary>
    /// Looks up by key only, so RemoveFlag(AllowClear) removes an AllowClear flag whatever its
    /// replace text is.
    /// </summary>
    public bool RemoveFlag(IEnumerable<string> flag_c) => RemoveFlag(flag_c.First());

    bool HasFlag(string flag) => Flags.Where(f => f.First() == flag).Any();
    public bool HasFlag(IEnumerable<string> flag_c) => HasFlag(flag_c.First());

    /// <summary>
    /// Returns a copy of the stored list, or an empty list when the key is absent. A stored flag
    /// always has at least its key, so an empty result means the flag is missing.
    /// </summary>
    List<string> GetFlag(string flag) => Flags.Where(f => f.First() == flag).FirstOrDefault()?.ToList() ?? new List<string>();
    public List<string> GetFlag(IEnumerable<string> flag_c) => GetFlag(flag_c.First());
    public VaultItemData Clone()
    {
        var newItem = new VaultItemData();
        // Data is deep-copied only when it implements ICloneable. Otherwise both items share the
        // same object. Each flag list is copied, so editing the clone's flags leaves the original
        // alone.
        newItem.Data = (Data as ICloneable)?.Clone() ?? Data;
        foreach (var flagList in Flags)
            newItem.Flags.Add(new List<string>(flagList));
        return newItem;
    }

   



}

/// <summary>
/// Each member yields a flag array for AddFlag or HasFlag: element 0 is the key and the rest are
/// parameters.
/// </summary>
public static class VaultItemDataFlags
{
    public enum MnemonicFormat
    {
        bip_39_FLAG,
    }

    public static string[] AllowClear => AllowClearReplace();
    /// <summary>
    /// Yields four entries: the key, the replacement text, the dialog title and the dialog text.
    /// AllowClear is this with every default.
    /// </summary>
    public static string[] AllowClearReplace(string replace_text = "", string dialog_title = "Removed data point", string dialog_text = "This will reset the data to a more non-descriptive value. This cannot be undone.")
        => new string[] { "AllowClear_FLAG",
            replace_text,
            dialog_title, dialog_text};


    /// <summary>
    /// With no text the second element is null. AddFlag accepts that, because it only checks the
    /// first element.
    /// </summary>
    public static string[] ShowToolTip(string? text = null)
        => new string[] { "UseToolTip_FLAG",
            text
            };
    public static string[] ShowAsMnemonic(MnemonicFormat format = MnemonicFormat.bip_39_FLAG)
    => new string[] { "ShowAsMnemonic_FLAG",
            format.ToString()
    };
    public static string[] BaseVersion(int version = 0)
    => new string[] { "BaseVersion_FLAG",
            version.ToString()
    };
    public static string[] SpecialVersion(int version = 0)
    => new string[] { "SpecialVersion_FLAG",
            version.ToString()
    };


    /// <summary>
    /// Stores the enum name, so the default gives { "vidt_FLAG", "Generic" }.
    /// </summary>
    public static string[] VaultItemDataType(VaultItemType type = VaultItemType.Generic)
    => new string[]                             { "vidt_FLAG",        type.ToString() };
    public static string[] MultilineEditable(int line_count = 5)
    => new string[] { "MultilineEditable_FLAG", line_count.ToString() };
    
    /// <summary>
    /// These fields hand out one shared array each. AddFlag stores a ToList copy, so a stored flag
    /// does not alias it, while the expression-bodied properties below build a new array on every
    /// access.
    /// </summary>
    public static readonly string[] HideByDefault = new string[] { "HideByDefault_FLAG" };
    public static string[] ClickToCopy = new string[] { "ClickToCopy_FLAG" };
    public static string[] UseCodeFont = new string[] { "UseCodeFont_FLAG" };
    public static string[] ConvertFromUtc = new string[] { "ConvertFromUtc_FLAG" };
    public static string[] ShowAsMonKey = new string[] { "ShowMonKey_FLAG" };
    public static string[] LeftColumn = new string[] { "LeftColumn_FLAG" };
    public static string[] ShowAsMudText = new string[] { "ShowAsMudText_FLAG" };
    public static string[] HideLeftHeaderIfOnline = new string[] { "HideLeftHeaderIfOnlineSetting_FLAG" };
    public static string[] IsNotShown = new string[] { "IsNotShown_FLAG" };
    public static string[] IsOnlineOnlyContent = new string[] { "IsOnlineOnlyContent_FLAG" };

    
    
    public static string[] KeyValueEntryGroup => new string[] { "KeyValueEntryGroup_FLAG" };
    public static string[] FormatContactJSON => new string[] { "ContactJSON_FLAG" };
    public static string[] FormatLoginJSON => new string[] { "LoginJSON_FLAG" };
    public static string[] FormatQuestionnaireJSON => new string[] { "QuestionnaireJSON_FLAG" };
    public static string[] FileHandler => new string[] { "FileHandler_FLAG" };
    public static string[] ShowAsByteSize => new string[] { "ShowAsByteSize_FLAG" };
    
    //Used to denote primary value in messages
    public static string[] ShowAsMainValue => new string[] { "ShowAsMainValue_FLAG" };

    //Indicates this value shouldn't be displayed in text.
    public static string[] IsSystemManaged => new string[] { "IsSystemManaged_FLAG" };


    public static readonly string[] EditPreview = new string[] { "EditPreview_FLAG" };

    [Obsolete] public static readonly string[] ClickToSave = new string[] { "ClickToSaveIcon_FLAG" };

}
