/*
 * Wraps a form, made of a name and a list of string values, into a vault item. ToVaultItem tags
 * the description as "Form", adds a hidden NewForm settings entry, and stores the whole list as
 * one value flagged as a key-value entry group.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using System;
using System.Collections.Generic;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

public class NewFormArgs : NewVaultItemArgs
{
    public override VanityQuery? Vanity { get; set; }
    public override VaultCategory? Category => VaultCategory.Forms;
    public override VaultItemType? SubCategory => null;

    // Preview Page
    public override bool PreviewEnabled => false;

    // Name
    public override string Name { get; set; }

    // Values
    public List<String> Values { get; set; }


    /// <summary>
    /// The parameterless constructor leaves Values null, so ToVaultItem then passes null as the
    /// value. The second constructor keeps the caller's list object itself, so later changes the
    /// caller makes to that list show up in the stored values.
    /// </summary>
    public NewFormArgs() { }
    public NewFormArgs(string name, List<String> values) 
    {
        Name = name;
        Values = values;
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
        item.Description.Properties.Add("Type", "Form");

        // Step 4: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.NewForm)
            ));

        // Step 5: Add values
        item.Values.Add("Values", new VaultItemData(Values, VaultItemDataFlags.KeyValueEntryGroup));

        // Finish
        return item;
    }
}
