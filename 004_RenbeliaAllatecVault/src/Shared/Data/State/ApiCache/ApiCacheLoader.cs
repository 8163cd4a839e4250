using BetterLists;

namespace Renbelia.Allatec.Vault.Shared.Data.State.ApiCache
{
    public static class ApiCacheLoader
    {
        public const string SETTINGS_FILE_NAME = "api_cache";

        /// <summary>
        /// Saves without a password, unlike the recovery jobs file.
        /// </summary>
        public static void Save(ApiCacheState state, string folder, EncryptionIterationLevel iterations = EncryptionIterationLevel.standard)
        {
            var file = Path.Combine(folder, SETTINGS_FILE_NAME);

            EncryptedJson.Save(state, file, iterations);
        }

        /// <summary>
        /// When there is no file, returns an empty cache instead of failing, so the cache
        /// simply refills.
        /// </summary>
        public static LoadResponse<ApiCacheState> Load(string folder)
        {
            var file = Path.Combine(folder, SETTINGS_FILE_NAME);

            var test = EncryptedJson.TryLoad<ApiCacheState>(file);

            // A missing file starts with an empty cache
            if (test.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                test.Result = new ApiCacheState();
                test.Response = LoadResponse.LoadResponseType.created_new;
            }

            return test;
        }
    }
}
