/*
 * Carries a Bip39RecoveryFieldData item and its new string value as event arguments; the
 * constructor sets both and they stay readonly.
 */
using System;

namespace Renbelia.Allatec.Vault.Shared.Utility.Bip39
{
    public class Bip39RecoverFieldDataChangeArgs : EventArgs
    {
        public readonly Bip39RecoveryFieldData Item;
        public readonly string NewValue;

        public Bip39RecoverFieldDataChangeArgs(
            Bip39RecoveryFieldData data,
            string newValue)
        {
            Item = data;
            NewValue = newValue;
        }
    }
}
