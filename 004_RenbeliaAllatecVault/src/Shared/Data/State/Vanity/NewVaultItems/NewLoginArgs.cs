/*
 * Holds a login's name, username, email and password and turns them into a vault item. ToVaultItem
 * tags the description "Login", adds a hidden NewLogin settings entry, and stores the object as
 * Newtonsoft JSON under "Login". Clear empties the fields for reuse, and Clone makes a separate
 * copy.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

/// <summary>
/// With DataContract on the class, Newtonsoft serializes only members marked DataMember. The Login
/// JSON therefore carries the name, username, email and password declared here rather than every
/// public property.
/// </summary>
[DataContract]
public class NewLoginArgs : NewVaultItemArgs
{
    public override VanityQuery? Vanity { get; set; }
    public override VaultCategory? Category => VaultCategory.Logins;
    public override VaultItemType? SubCategory => null;

    // Preview Page
    public override bool PreviewEnabled => false;

    // Name
    [DataMember]
    public override string Name { get; set; }

    // Values
    [DataMember]
    public string Username { get; set; }
    [DataMember]
    public string Email { get; set; }
    [DataMember]
    public string Password { get; set; }


    // Preview
    public override string GetPreview()
    {
        return "";
    }

    // Clear
    public void Clear()
    {
        // All four fields go back to empty strings, not null.
        Name = "";
        Username = "";
        Email = "";
        Password = "";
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
        item.Description.Properties.Add("Type", "Login");

        // Step 4: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.NewLogin)
            ));

        // Step 5: Add data to item
        item.Values.Add("Login", new VaultItemData(JsonConvert.SerializeObject(this),
            VaultItemDataFlags.FormatLoginJSON));

        // Finish
        return item;
    }

    /// <summary>
    /// Copies only the four login fields, so DateAdded and Vanity keep their defaults on the copy.
    /// </summary>
    public NewLoginArgs Clone()
    {
        var item = new NewLoginArgs()
        {
            Name = Name,
            Username = Username,
            Password = Password,
            Email = Email,
        };
        return (item);
    }
}
