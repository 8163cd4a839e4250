/*
 * Reads and writes LauncherSettings as an encrypted JSON file named launcher_settings inside a
 * given folder. Load then runs migrations on any result before returning the response. Save passes
 * the iteration level through, standard by default.
 */
using BetterLists;
using System;

namespace Renbelia.Allatec.Vault.Data.State.LauncherSettings_
{
    public static class LauncherSettingsLoader
    {
        const string SETTINGS_FILE_NAME = "launcher_settings";
        public static void Save(LauncherSettings settings, string folder, EncryptionIterationLevel iterations = EncryptionIterationLevel.standard)
        {
            EncryptedJson.Save(settings, Path.Combine(folder, SETTINGS_FILE_NAME), iterations);
        }
        public static LoadResponse<LauncherSettings> Load(string folder)
        {
            // A missing file is not an error: it becomes a new settings object at version 1 marked
            // created_new.
            var response = EncryptedJson.TryLoad<LauncherSettings>(Path.Combine(folder, SETTINGS_FILE_NAME));
            if (response.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                response.Result = new LauncherSettings(1);
                response.Response = LoadResponse.LoadResponseType.created_new;
            }
            // Only a non-null result is migrated, so other failure responses come back with their
            // result untouched.
            if (response.Result != null)
                ApplyMigrations(response.Result);
            return response;
        }

        private static void ApplyMigrations(LauncherSettings settings)
        {
            // Version 0 data gets logging switched on and is stamped version 1; any other version
            // passes through unchanged.
            if (settings.Version == 0)
            {
                settings.EnableLogging = true;
                settings.Version = 1;
            }
        }
    }
}
