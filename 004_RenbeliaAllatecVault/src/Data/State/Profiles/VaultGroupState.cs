using Renbelia.Allatec.Vault.Data.State.LauncherSettings_;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;

namespace Renbelia.Allatec.Vault.Data.State.Profiles
{
    /// <summary>
    /// The VaultGroupState can interact with all vault profiles.
    /// </summary>
    public class VaultGroupState : IEnumerable<VaultProfile>
    {
        private readonly string root_folder;
        private VaultProfile? active_backing = null;

        /// <summary>
        /// Returns the <see cref="VaultProfile"/> that is currently
        /// unlocked for viewing and interaction.
        /// </summary>
        public VaultProfile Active
        {
            // Falls back to the first profile when unset, or after the active profile is deleted.
            // The result is null when there are no profiles.
            get
            {
                if (active_backing == null)
                {
                    // This case shouldn't be possible.
                    // Returns the default vault if possible.
                    active_backing = profiles.FirstOrDefault()!;
                }
                return active_backing;
            }
            set => active_backing = value;
        }

        private List<VaultProfile> profiles = new();

        // Private as instances of VaultProfiles should not be able to manage themselves externally.
        // The Active property is also tied to this being called, which can set it to the Default profile.
        private VaultGroupState(string root_folder)
        {
            this.root_folder = root_folder;
        }

        public void SaveAll()
        {
            foreach (var profile in profiles)
                profile.SaveAll();
        }

        public static async Task<VaultGroupState> Load(
            string root_folder,
            LauncherSettings? settings,
            IOsKeyProvider key_provider)
        {
            // Load Profiles.
            var state = new VaultGroupState(root_folder);
            {
                // Only subfolders whose name passes IsProfileId become profiles; other folders are
                // ignored.
                foreach (var folder in Directory.EnumerateDirectories(root_folder))
                {
                    string id = Path.GetFileName(folder);
                    if (VaultProfile.IsProfileId(id))
                    {
                        var profile = new VaultProfile(folder, id);
                        profile.LoadAllPublic(); // This cannot be at risk of a fatal FileNotFoundException.

                        // Private data is loaded at startup only when the password check passes
                        // without user input. Other profiles stay locked.
                        if (profile.PasswordMatches(LoginMethodsState.LoginMethodType.password))
                            profile.LoadAllPrivate(LoginMethodsState.LoginMethodType.password);

                        state.profiles.Add(profile);
                    }
                }
            }

            // Configure Active.
            await state.SetActiveProfile(settings, key_provider);

            return state;
        }

        /// <summary>
        /// Returns true if a default vault was created.
        /// </summary>
        private async Task<bool> SetActiveProfile(LauncherSettings? settings, IOsKeyProvider os_key_provider)
        {
            bool created_default = false;

            // If no profile could be loaded.
            if (Count == 0)
            {
                // An empty root always gets a passwordless "Default" profile, so Count is at least
                // 1 below.
                await AddNewProfile("Default", null, os_key_provider);
                created_default = true;
            }

            // (After defaults have been created)
            // If only 1 profile.
            if (Count == 1)
            {
                // A single profile becomes active whatever the settings say.
                Active = this.First();
            }

            // If multiple profiles.
            else if (!string.IsNullOrEmpty(settings?.DefaultProfile))
            {
                // A saved id that no longer exists, like no saved default, leaves Active to fall
                // back to the first profile through its getter.
                Active = this.FirstOrDefault(x => x.Id == settings.DefaultProfile);
            }

            return created_default;
        }

        public async Task<VaultProfile> AddNewProfile(string name, string? password = null, IOsKeyProvider? os_key_provider = null)
        {

            try
            {
                var linker = VaultFileSystem.StandardVaultFileSystem();
                // Any failure is rethrown as a bare Exception, so the original cause is lost to
                // the caller.
                var profile = await VaultProfile.Create(root_folder, name, linker, password, os_key_provider);
                profiles.Add(profile);
                return profile;
            }
            catch (Exception)
            {
                throw new Exception();
            }
        }

        public async Task<bool> DeleteProfile(VaultProfile profile)
        {
            bool data_replaced = false;

            // The profile is removed from memory before the disk delete. If the delete throws, it
            // stays on disk and is loaded again on the next start.
            if (!profiles.Remove(profile))
                throw new Exception("Internal error 4322: Failed to remove vault.");

            try
            {
                Directory.Delete(Path.Combine(root_folder, profile.Id), true);
            }
            catch (Exception)
            {
                throw new Exception("Internal error 4329: Failed to delete vault from disk.");
            }

            // Keeps the invariant that at least one profile always exists; the return value tells
            // the caller a replacement was made.
            if (!profiles.Any())
            {
                await AddNewProfile("Default");
                data_replaced = true;
            }

            // Clearing the field makes the Active getter fall back to the first remaining profile.
            if (active_backing == profile)
                active_backing = null;

            return data_replaced;
        }

        /// <summary>
        /// Throws <see cref="Exception"/> if not found.
        /// </summary>
        public VaultProfile Get(string id)
        {
            foreach (var pref in profiles)
                if (pref.Id == id)
                    return pref;
            throw new Exception("Given id was not found.");
        }

        public int Count => profiles.Count;

        public IEnumerator<VaultProfile> GetEnumerator() => profiles.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => profiles.GetEnumerator();
    }
}
