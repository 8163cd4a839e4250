// Stand-in for the dotnetstandard_bip39 library: only the members this program calls. Word
// lists come from NBitcoin; the entropy and checksum arithmetic is BIP39's own (11 bits a
// word).
using System;
using System.Linq;
using NBitcoin;

namespace dotnetstandard_bip39
{
    public enum BIP39Wordlist
    {
        English,
        Japanese,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        French,
        PortugueseBrazil,
        Czech
    }

    public class BIP39
    {
        public string EntropyToMnemonic(string entropy, BIP39Wordlist word_list)
        {
            var bytes = Convert.FromHexString(entropy);
            if (bytes.Length < 16 || bytes.Length > 32 || bytes.Length % 4 != 0) { throw new ArgumentException("Entropy must be 16 to 32 bytes, a multiple of 4.", nameof(entropy)); }
            return new Mnemonic(GetWordlist(word_list), bytes).ToString();
        }

        /// <summary>
        /// Returns the entropy as lower-case hex; throws on an unknown word or a wrong checksum.
        /// </summary>
        public string MnemonicToEntropy(string mnemonic, BIP39Wordlist word_list)
        {
            Mnemonic parsed;
            try { parsed = new Mnemonic(mnemonic.Trim(), GetWordlist(word_list)); }
            catch (Exception ex) when (ex is not FormatException) { throw new FormatException("Invalid mnemonic.", ex); }
            if (!parsed.IsValidChecksum) { throw new FormatException("Invalid mnemonic checksum."); }

            int entropy_bits = parsed.Indices.Length * 11 * 32 / 33;
            var entropy = new byte[entropy_bits / 8];
            for (int i = 0; i < entropy_bits; i++) { entropy[i / 8] |= (byte)(((parsed.Indices[i / 11] >> (10 - i % 11)) & 1) << (7 - i % 8)); }
            return Convert.ToHexString(entropy).ToLowerInvariant();
        }

        public bool ValidateMnemonic(string mnemonic, BIP39Wordlist word_list)
        {
            try { MnemonicToEntropy(mnemonic, word_list); return true; }
            catch (FormatException) { return false; }
        }

        private static Wordlist GetWordlist(BIP39Wordlist word_list) => word_list switch
        {
            BIP39Wordlist.Japanese => Wordlist.Japanese,
            BIP39Wordlist.Spanish => Wordlist.Spanish,
            BIP39Wordlist.ChineseSimplified => Wordlist.ChineseSimplified,
            BIP39Wordlist.ChineseTraditional => Wordlist.ChineseTraditional,
            BIP39Wordlist.French => Wordlist.French,
            BIP39Wordlist.PortugueseBrazil => Wordlist.PortugueseBrazil,
            BIP39Wordlist.Czech => Wordlist.Czech,
            _ => Wordlist.English,
        };
    }
}
