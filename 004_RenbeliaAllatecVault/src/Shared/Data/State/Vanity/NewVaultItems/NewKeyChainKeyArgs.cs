/*
 * Turns a named password into a vault item of type Password that has no category. ToVaultItem tags
 * the description "Keychain Key", copies Name into the description, and stores the password as the
 * item's main value, hidden by default. Password is excluded from Newtonsoft serialization of this
 * object, but it still goes into the item directly as a value.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

public class NewKeyChainKeyArgs : NewVaultItemArgs
{
    public override VanityQuery? Vanity { get; set; }
    /// <summary>
    /// No category is given, so these items are not placed under Contacts, Files, Forms or Logins
    /// as the other builders' items are.
    /// </summary>
    public override VaultCategory? Category => null;
    public override VaultItemType? SubCategory => null;

    // Preview Page
    public override bool PreviewEnabled => false;

    // Name
    public override string Name { get; set; }

    // Values
    [JsonIgnore]
    public string Password { get; set; }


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
        item.Description.Properties.Add("Type", "Keychain Key");
        // Name is written onto desc here rather than read from it, so any name the caller's
        // description already held is replaced by this object's Name.
        desc.Name = Name;

        // Step 4: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.Password)
            ));

        // Step 5: Add values
        item.Values.Add("Password", new VaultItemData(Password, 
            VaultItemDataFlags.HideByDefault, 
            VaultItemDataFlags.ShowAsMainValue));

        // Finish
        return item;
    }
}
