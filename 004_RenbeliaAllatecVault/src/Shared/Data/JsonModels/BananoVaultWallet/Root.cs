/*
 * Plain data holder pairing a seed string with an integer account index.
 */
namespace Renbelia.Allatec.Vault.Shared.Data.JsonModels.BananoVaultWallet
{
    public class Root
    {
        public int accountsIndex { get; set; }
        public string seed { get; set; }
    }
}
