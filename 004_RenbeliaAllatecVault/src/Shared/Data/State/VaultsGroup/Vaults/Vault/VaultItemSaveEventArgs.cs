using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using System;
using System.Linq;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault
{
    /// <summary>
    /// Common item used to pass data from VaultElementEditor to
    /// VaultElementTable through a save event.
    /// </summary>
    public class VaultItemSaveEventArgs : EventArgs
    {
        /// <summary>
        /// Reference to the item requested by the save event to be added/replaced.
        /// </summary>
        public NewVaultItemArgs NewVaultItem { get; init; }
        /// <summary>
        /// Reference to the item requested by the save event to be added/replaced.
        /// </summary>
        public VaultItemDescription Description { get; init; }
        /// <summary>
        /// The vault where the item will be added/replaced.
        /// </summary>
        public VaultProfile TargetVault { get; init; }
        /// <summary>
        /// If true, cancels a regeneration event after a save.
        /// </summary>
        public bool CancelFlag { get; set; }
    }
}
