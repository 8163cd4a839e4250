/*
 * Turns a BIP39 mnemonic into a Nano account. The phrase becomes entropy through one shared BIP39
 * instance and the given word list, and only a 64-character result is used as the seed for the
 * account at the given index.
 */
using Nano.Net;
using dotnetstandard_bip39;


namespace Renbelia;

public static class NanoExtensions
{
  static readonly BIP39 bip_39 = new BIP39();
  public static Account? FromMnemonic(string mnemonic, BIP39Wordlist word_list, uint index, string prefix = "nano")
  {
    string? seed = SeedFromMnemonic(mnemonic, word_list);
    if (seed is null || seed.Length != 64)
      return null;

    return new(seed, index, prefix);
  }

  public static string? SeedFromMnemonic(string mnemonic, BIP39Wordlist word_list)
  {
    if (mnemonic is null)
      return null;
    return bip_39.MnemonicToEntropy(mnemonic, word_list);
  }
}
