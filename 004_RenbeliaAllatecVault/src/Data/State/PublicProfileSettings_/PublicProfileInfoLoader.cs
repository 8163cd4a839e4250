using BetterLists;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Data.State.PublicProfileSettings_
{
    public static class PublicProfileInfoLoader
    {
        public const string SETTINGS_FILE_NAME = "profile_settings";
        /// <summary>
        /// Saved with a null password so it can be read before any profile is unlocked.
        /// </summary>
        public static void Save(PublicVaultInfo info, string folder, EncryptionIterationLevel iterations)
            => EncryptedJson.Save(info, Path.Combine(folder, SETTINGS_FILE_NAME), iterations, null);

        public static LoadResponse<PublicVaultInfo> Load(string folder)
        {
            var loaded = EncryptedJson.TryLoad<PublicVaultInfo>(Path.Combine(folder, SETTINGS_FILE_NAME), null);
            // A missing file yields defaults in memory flagged created_new. Nothing is written
            // here, so the caller must Save to persist them.
            if (loaded.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                // If the file did not exist, save it with the default values to prevent another load miss.
                // (setting invalid loads to defaults.)
                loaded.Result = new PublicVaultInfo();
                loaded.Response = LoadResponse.LoadResponseType.created_new;
            }
            return loaded;
        }
    }
}
