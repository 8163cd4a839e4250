using Bip39Fast.RecoveryCore;
using NBitcoin;
using System.Security.Cryptography;

namespace Bip39Fast
{
    /// <summary>
    /// Word lists of the BIP39 languages (from NBitcoin) and conversions of word indices.
    /// </summary>
    public static class Words
    {
        public static bool Contains(string word, Bip39Language language)
        {
            return word is not null && GetWordlist(language).WordExists(word, out _);
        }
        public static string MnemonicToString(int[] mnemonic, Bip39Language language)
        {
            return GetWordlist(language).GetSentence(mnemonic);
        }
        internal static IReadOnlyList<string> GetWords(Bip39Language language) => GetWordlist(language).GetWords();
        private static Wordlist GetWordlist(Bip39Language language) => language switch
        {
            Bip39Language.Japanese => Wordlist.Japanese,
            Bip39Language.Spanish => Wordlist.Spanish,
            Bip39Language.ChineseSimplified => Wordlist.ChineseSimplified,
            Bip39Language.ChineseTraditional => Wordlist.ChineseTraditional,
            Bip39Language.French => Wordlist.French,
            Bip39Language.PortugueseBrazil => Wordlist.PortugueseBrazil,
            Bip39Language.Czech => Wordlist.Czech,
            _ => Wordlist.English,
        };
    }
}

namespace Bip39Fast.RecoveryCore
{
    /// <summary>
    /// BIP39 arithmetic on word indices: each word holds 11 bits; the last ones of the last word
    /// are the checksum, the first (words * 11 / 33) bits of the SHA-256 of the entropy.
    /// </summary>
    public static class Bip39
    {
        public static byte[] MnemonicToEntropy(int[] mnemonic)
        {
            int entropy_bits = mnemonic.Length * 11 * 32 / 33;
            var entropy = new byte[entropy_bits / 8];
            for (int i = 0; i < entropy_bits; i++)
            {
                entropy[i / 8] |= (byte)(((mnemonic[i / 11] >> (10 - i % 11)) & 1) << (7 - i % 8));
            }
            return entropy;
        }
        public static int ChecksumBits(int[] mnemonic) => mnemonic.Length * 11 / 33;
        public static int Checksum(int[] mnemonic)
        {
            int bits = ChecksumBits(mnemonic);
            return SHA256.HashData(MnemonicToEntropy(mnemonic))[0] >> (8 - bits);
        }
        public static bool IsChecksumValid(int[] mnemonic)
        {
            int bits = ChecksumBits(mnemonic);
            return (mnemonic[^1] & ((1 << bits) - 1)) == Checksum(mnemonic);
        }
        /// <summary>
        /// Rewrites the checksum bits of the last word so the mnemonic is valid; its entropy bits
        /// stay.
        /// </summary>
        public static void PatchChecksumBits(int[] mnemonic, Bip39Language language)
        {
            int bits = ChecksumBits(mnemonic);
            mnemonic[^1] = (mnemonic[^1] & ~((1 << bits) - 1)) | Checksum(mnemonic);
        }
    }
}
