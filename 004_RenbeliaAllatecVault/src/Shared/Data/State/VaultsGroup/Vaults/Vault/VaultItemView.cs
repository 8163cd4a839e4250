using Renbelia.Allatec.Vault.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault
{
    /// <summary>
    /// Common class between the Simple and Complex table view
    /// for the Vault.
    /// </summary>
    public class VaultItemView
    {
        /// <param name="item1">If true, the item resides in the search vault.</param>
        /// <param name="item2">Reference to the item being viewed.</param>
        public VaultItemView(bool item1, VaultItemDescription item2)
        {
            // Item1 is true when the item resides in the search vault; Item2 is the item being
            // viewed.
            Item1 = item1;
            Item2 = item2;
        }
        /// <summary>
        /// Init-only, so a view keeps the same flag and item once it is constructed.
        /// </summary>
        public bool Item1 { get; init; }
        public VaultItemDescription Item2 { get; init; }
    }
}
