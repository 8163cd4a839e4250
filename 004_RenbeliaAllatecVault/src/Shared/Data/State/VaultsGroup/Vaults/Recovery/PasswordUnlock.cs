using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using System;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery
{
    /// <summary>
    /// Unlock method keyed by a plain password, with no display icon.
    /// </summary>
    public class PasswordUnlock : VaultItemUnlock
    {
        /// <summary>
        /// No initializer, so Type keeps its default value unless set.
        /// </summary>
        public override VaultItemUnlockType Type { get; set; }

        /// <summary>
        /// Display Name of the current item unlock.
        /// </summary>
        public override string DisplayName { get => "Password"; }
        /// <summary>
        /// Display Icon of the current item unlock.
        /// </summary>
        public override string DisplayIcon { get => null; }
        /// <summary>
        /// Password for unlocking the vault.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Clears the stored password.
        /// </summary>
        public override void Format()
        {
            Password = null;
        }
        /// <summary>
        /// Returns the input unchanged.
        /// </summary>
        public override string GetKey(string input)
        {
            // The input is used directly as the key, with no derivation or hashing.
            return input;
        }

        /// <summary>
        /// Yields null after Format has cleared the password.
        /// </summary>
        public override string GetKey()
        {
            return Password;
        }
    }
}
