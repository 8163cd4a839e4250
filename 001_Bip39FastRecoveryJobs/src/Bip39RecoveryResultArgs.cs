using System.Runtime.Serialization;

namespace Bip39Fast.RecoveryJobs
{
    /// <summary>
    /// A mnemonic that has passed the password check in Bip39Fast can be
    /// translated into something useful like a 'seed' or private key. In
    /// the case of BananoVault, simply the mnemonic.
    /// </summary>
    [DataContract]
    public class Bip39RecoveryResultArgs : EventArgs
    {
        [DataMember]
        public int[] Mnemonic { get; private set; }
        [DataMember]
        public uint? Index { get; private set; }
        public Bip39RecoveryResultArgs() { }
        public Bip39RecoveryResultArgs(int[] mnemonic, uint? index = null)
        {
            // Mnemonic is required; Index stays null when the result does not involve an account
            // index.
            if (mnemonic is null) { throw new ArgumentNullException(nameof(mnemonic)); }
            this.Mnemonic = mnemonic;
            this.Index = index;
        }
    }
}
