using BetterLists;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery
{
    public static class Bip39RecoveryJobsLoader
    {
        public const string SETTINGS_FILE_NAME = "bip39_recovery_jobs";

        /// <summary>
        /// The file is always named SETTINGS_FILE_NAME inside folder.
        /// </summary>
        public static void Save(string folder, Bip39RecoveryJobs state, EncryptionIterationLevel iterations = EncryptionIterationLevel.standard, string password=null)
        {
            var file = Path.Combine(folder, SETTINGS_FILE_NAME);

            EncryptedJson.Save(state, file, iterations, password);
        }

        /// <summary>
        /// Returns the stored jobs, or an empty collection when there is no file yet.
        /// </summary>
        public static LoadResponse<Bip39RecoveryJobs> Load(string folder, string password=null)
        {
            var file = Path.Combine(folder, SETTINGS_FILE_NAME);

            var test = EncryptedJson.TryLoad<Bip39RecoveryJobs>(file, password);

            // A missing file starts with no jobs
            if (test.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                // The empty collection is written on the next Save.
                test.Result = new Bip39RecoveryJobs();
                test.Response = LoadResponse.LoadResponseType.created_new;
            }

            return test;
        }
    }
}
