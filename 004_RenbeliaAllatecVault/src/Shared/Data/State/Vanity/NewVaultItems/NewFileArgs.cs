/*
 * Builds a vault item for a file added to the vault's storage. CreateAsync records the file's
 * name, size and path root, hands the stream to vault.Files.Add and keeps the key that call
 * returns. ToVaultItem then copies the HMAC and drive into the description, and stores the key,
 * the original file name and the size as separate values.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

[DataContract]
public class NewFileArgs : NewVaultItemArgs
{
    public override VanityQuery? Vanity { get; set; }
    public override VaultCategory? Category => VaultCategory.Files;
    public override VaultItemType? SubCategory => null;

    // Preview Page
    public override bool PreviewEnabled => false;

    // Name
    public override string Name { get; set; }

    // File Stuff
    [DataMember]
    public byte[] HMAC { get; set; }
    [DataMember]
    public byte[] Key { get; set; }
    [DataMember]
    public long Size { get; set; }
    [DataMember]
    public string OriginalFileName { get; set; }
    [DataMember]
    public string Drive { get; set; }

    
    /// <summary>
    /// Size is read from the stream before Add runs, and Key is set only after Add completes, so
    /// the returned args are complete only once the task finishes.
    /// </summary>
    public static async Task<NewFileArgs> CreateAsync(string name, FileStream input, VaultProfile vault)
    {
        // This 32-byte array becomes HMAC and is also passed to Files.Add, so whatever Add writes
        // into it is what HMAC ends up holding.
        var sha = new byte[32];
        // For a stream opened on C:\Docs\a.txt, Drive becomes "C:\" and OriginalFileName becomes
        // "a.txt".
        var args = new NewFileArgs()
        {
            Name = name,
            Drive = Path.GetPathRoot(input.Name).ToString(), // So that we can compare drives
            Size = input.Length,
            OriginalFileName = Path.GetFileName(input.Name),
            HMAC = sha,
        };

        // Add this file to the storage
        args.Key = await vault.Files.Add(input, sha);
        return (args);
    }

    // Preview
    public override string GetPreview()
    {
        return "";
    }

    // To Vault Item
    public override VaultItem ToVaultItem(VaultItemDescription desc)
    {
        // Step 1: Create the vault item
        var item = new VaultItem();

        // Step 2: Initialize values
        item.Values = new();
        item.Description = desc;

        // Step 3: Add extra data to Description
        item.Description.Properties.Add("Type", "File");
        // Newtonsoft writes a byte array as a base64 string, so the 32-byte HMAC becomes a quoted
        // 44-character text.
        item.Description.Properties.Add("HMAC", JsonConvert.SerializeObject(HMAC));
        item.Description.Properties.Add("Drive", Drive);

        // Step 4: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.EncryptedFile)));

        // Step 5: Add data to item
        item.Values.Add("Key", new VaultItemData(Key, VaultItemDataFlags.IsNotShown));

        // Step 5.1: Add extra data
        item.Values.Add("File Name", new VaultItemData(OriginalFileName));
        // Size is stored as the raw byte count; the ShowAsByteSize flag marks it for display as a
        // byte size.
        item.Values.Add("Size", new VaultItemData(Size, VaultItemDataFlags.ShowAsByteSize, VaultItemDataFlags.FileHandler));

        // Finish
        return item;
    }
}
