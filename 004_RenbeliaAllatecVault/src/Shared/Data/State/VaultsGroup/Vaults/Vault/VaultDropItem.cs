/*
 * Wraps either a folder or a vault item, each paired with an index, and exposes the name, index
 * and identifier of whichever is set.
 */
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;

public class VaultDropItem
{
    public Tuple<int, BetterLists.VirtualFolder<string>>? Folder { get; init; } = null;
    public Tuple<int,VaultItemDescription>?   VaultItem { get; init; } = null;
    public bool IsFolder => Folder != null;
    public bool IsVaultItem => VaultItem != null;

    /// <summary>
    /// The prefix keeps folder and item identifiers apart: folder index 3 gives "f3" and item index
    /// 3 gives "v3".
    /// </summary>
    public string Identifier => IsFolder ? $"f{Folder!.Item1}" : $"v{VaultItem!.Item1}";
    public bool IsHidden => IsVaultItem ? VaultItem.Item2.IsHidden : false;
    public string Name => IsVaultItem ? VaultItem!.Item2.Name : Folder!.Item2.Name;
    public int Index => IsVaultItem ? VaultItem!.Item1 : Folder!.Item1;
}
