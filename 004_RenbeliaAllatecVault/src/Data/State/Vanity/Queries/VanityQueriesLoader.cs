using BetterLists;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Data.State.Vanity.Queries
{
    public static class VanityQueriesLoader
    {
        public const string SETTINGS_FILE_NAME = "vanity_queries";
        /// <summary>
        /// A null password stores the file under the default encryption of EncryptedJson.
        /// </summary>
        public static void Save(
            Dictionary<VaultItemType, VanityQueryList> state,
            string folder,
            EncryptionIterationLevel iterations = EncryptionIterationLevel.standard,
            string? password = null)
            => EncryptedJson.Save(state, Path.Combine(folder, SETTINGS_FILE_NAME), iterations, password);

        public static LoadResponse<Dictionary<VaultItemType, VanityQueryList>> Load(
            string folder,
            string? password = null)
        {
            var loaded = EncryptedJson.TryLoad<Dictionary<VaultItemType, VanityQueryList>>(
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
