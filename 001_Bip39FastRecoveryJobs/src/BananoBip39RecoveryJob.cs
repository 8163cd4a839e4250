/*
 * Checks candidate mnemonics against one BAN address. The constructor validates the address and
 * keeps its public key. IsMatch turns each candidate's entropy and account index into a private
 * key, then a public key, and compares it with that stored key. FinalizeResult repairs the
 * checksum bits of a found mnemonic before the base class stores it.
 */
using Bip39Fast.RecoveryCore;
using Nano.Net;
using Newtonsoft.Json;

namespace Bip39Fast.RecoveryJobs
{
    [JsonObject(MemberSerialization.OptIn)]
	public class BananoBip39RecoveryJob : Bip39RecoveryJob
	{
        /// <summary>
        /// Store the expected BAN public key bytes.
        /// </summary>
        [JsonProperty]
        public byte[] ExpectedPublicKey { get; private set; }

        public BananoBip39RecoveryJob() : base () { }
		public BananoBip39RecoveryJob(Bip39RecoveryWord[] corrupted_mnemonic, Bip39Language language, string expected_address, uint? account_index, Bip39RecoveryWord.ConfidenceLevel index_confidence = Bip39RecoveryWord.ConfidenceLevel.sure, ComputeModeType mode = ComputeModeType.cpu, int callback_interval = 4391)
		: this (new Bip39RecoverySettings(VaultItemType.Banano, mode, corrupted_mnemonic, language, expected_address, null, callback_interval, account_index, index_confidence))
        { }
		public BananoBip39RecoveryJob(Bip39RecoverySettings settings) : base (settings, RecoveryJobType.banano)
		{
            // The address must pass Utils.IsAddressValid with the "ban" prefix. The expected key
            // is decoded once here, so each IsMatch call only compares bytes.
            if (!Utils.IsAddressValid(this.Settings.ExpectedOutput, "ban")) { throw new ArgumentException("Settings.ExpectedOutput is not a valid BAN address.", nameof(settings)); }
            this.ExpectedPublicKey = Utils.PublicKeyFromAddress(this.Settings.ExpectedOutput);
        }
        public override bool IsMatch(int[] mnemonic, uint? index)
        {
            // Counted first, so progress callbacks include every candidate tried, matched or not.
            this.Count();
            // This job needs an account index on every call; a null index throws.
            if (index is not uint trueIndex) { throw new ArgumentNullException(nameof(index)); }
            var key = Utils.DerivePrivateKey(Bip39.MnemonicToEntropy(mnemonic), Utils.GetIndexBytes(trueIndex));

            var pub = Utils.PublicKeyFromPrivateKey(key);
            return ByteArraysMatch(pub, this.ExpectedPublicKey);
        }
        public override void FinalizeResult(Bip39RecoveryResultArgs args)
        {
            // The checksum bits are patched in the settings' language before the base handling, so
            // the stored mnemonic is complete.
            Bip39.PatchChecksumBits(args.Mnemonic, this.Settings.Language.Value);
            base.FinalizeResult(args);
        }
        private static bool ByteArraysMatch(byte[] b1, byte[] b2)
        {
            // The first bytes are compared before the lengths as an early reject, then every byte
            // is checked in turn.
            if (b1[0] != b2[0]) { return false; }
            if (b1.Length != b2.Length) { return false; }
            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i]) { return false; }
            }
            return true;
        }
    }
}
