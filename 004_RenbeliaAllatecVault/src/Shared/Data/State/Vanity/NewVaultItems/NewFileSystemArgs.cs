/*
 * Produces a vault item for a file-system entry that carries no data of its own. ToVaultItem keeps
 * the caller's description and adds only a hidden "Settings" value typed File_System. Unlike the
 * other builders here, it adds no "Type" tag to the description and it has no category, so the
 * settings type alone identifies the item.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

internal class NewFileSystemArgs : NewVaultItemArgs
{
    public override VanityQuery? Vanity { get; set; }
    public override VaultCategory? Category => null;
    public override VaultItemType? SubCategory => null;

    // Preview Page
    public override bool PreviewEnabled => false;

    // Name
    public override string Name { get; set; }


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

        // Step 3: Add settings to item
        item.Values.Add("Settings", new VaultItemData(null,
            VaultItemDataFlags.IsNotShown,
            VaultItemDataFlags.BaseVersion(1),
            VaultItemDataFlags.SpecialVersion(1),
            VaultItemDataFlags.VaultItemDataType(VaultItemType.File_System)));

        // Finish
        return item;
    }
}
