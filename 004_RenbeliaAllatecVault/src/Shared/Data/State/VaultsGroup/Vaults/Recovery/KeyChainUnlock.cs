/*
 * Defines a keychain variant of VaultItemUnlock that reports a fixed type, display name and SVG
 * icon, carries a keychain id, and hands back its password entry as the key.
 */
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using System;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery
{
    public class KeyChainUnlock : VaultItemUnlock
    {
        /// <summary>
        /// Type defaults to keychain but stays settable, so deserialized or cloned values can
        /// overwrite it.
        /// </summary>
        [DataMember]
        public override VaultItemUnlockType Type { get; set; }
            = VaultItemUnlockType.keychain;

        public override string DisplayName { get => "Keychain"; }
        public override string DisplayIcon {
            get {
                // Returns inline SVG element markup without an outer svg tag, so the caller must
                // supply the wrapping element.
                return 
@"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><path d=""M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z""/></g>";
            }
        }
        [DataMember]
        /// <summary>
        /// The key chain id to be referenced on opening vaults.
        /// </summary>
        public string KeyChainId { get; set; }
        /// <summary>
        /// The password to be used on unlocking vaults.
        /// </summary>
        public string PasswordEntry { get; set; }
        public override void Format()
        {
            
        }

        /// <summary>
        /// Returns PasswordEntry as it is, which is null until it is set.
        /// </summary>
        public override string GetKey() {
            return PasswordEntry;
        }

        public override VaultItemUnlock Clone()
        {
            // The cast throws InvalidCastException unless base.Clone yields a KeyChainUnlock
            // instance.
            var clone = (KeyChainUnlock)base.Clone();
            clone.KeyChainId = KeyChainId;
            clone.Type = Type;
            return clone;
        }
    }
}
