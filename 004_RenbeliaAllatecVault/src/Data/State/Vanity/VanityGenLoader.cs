using BetterLists;
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Data.State.Vanity
{
    public static class VanityGenLoader
    {
        public const string SETTINGS_FILE_NAME = "vanity";
        /// <summary>
        /// A null password stores the file under the default encryption of EncryptedJson.
        /// </summary>
        public static void Save(
            string folder,
            Dictionary<VaultItemType, VanityGenResults> state,
            EncryptionIterationLevel iterations = EncryptionIterationLevel.standard,
            string? password = null)
            => EncryptedJson.Save(state, Path.Combine(folder, SETTINGS_FILE_NAME), iterations, password);

        public static LoadResponse<Dictionary<VaultItemType, VanityGenResults>> Load(
            string folder,
            string? password = null)
        {
            var loaded = EncryptedJson.TryLoad<Dictionary<VaultItemType, VanityGenResults>>(
                Path.Combine(folder, SETTINGS_FILE_NAME), password);
            // A missing file yields an empty dictionary in memory flagged created_new. Nothing
            // is written here.
            if (loaded.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                // If the file did not exist, save it with the default values to prevent another load miss.
                // (setting invalid loads to defaults.)
                loaded.Result = new();
                loaded.Response = LoadResponse.LoadResponseType.created_new;
            }
            return loaded;
        }
    }
}
