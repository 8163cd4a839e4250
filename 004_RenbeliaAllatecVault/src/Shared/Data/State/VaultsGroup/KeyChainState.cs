/*
 * Keeps one key-chain profile in its own folder and stores unlock passwords for other profiles as
 * items inside it. Load scans the folder for a profile directory and loads its public data, and it
 * loads private data only when the password login check passes. When no profile is found, Load
 * creates one. AddKey, RemoveKey, GetKey and DuplicateKey all act on that single Profile, and
 * GetKey needs the profile to be loaded.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Profiles;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup;

public class KeyChainState
{
    public KeyChainState(){}
    public KeyChainState(string profile_folder)
    {
        this.profile_folder = profile_folder;
    }
    public VaultProfile Profile { get; private set; }
    string profile_folder;

    public static async Task<KeyChainState> Load(string profile_folder)
    {
        if (!Directory.Exists(profile_folder))
            Directory.CreateDirectory(profile_folder);

        var result = new KeyChainState();

        result.profile_folder = profile_folder;
        var folders = Directory.EnumerateDirectories(profile_folder);
        // If several subfolders pass IsProfileId, each one overwrites Profile, so the last one
        // enumerated is kept.
        foreach (var folder in folders)
        {
            var name = Path.GetFileName(folder);
            if (VaultProfile.IsProfileId(name))
            {
                var profile = new VaultProfile(folder, name);
                profile.LoadAllPublic();
                // Private items are loaded only when this check passes; otherwise the profile
                // holds public data alone.
                if (profile.PasswordMatches(LoginMethodsState.LoginMethodType.password))
                    profile.LoadAllPrivate(LoginMethodsState.LoginMethodType.password);
                result.Profile = profile;
            }
        }
        if(result.Profile == null)
            result.Profile = await VaultProfile.Create(profile_folder, "Key Chain", VaultsGroup.Vaults.Vault.VaultFileSystem.KeyChainFileSystem());

        return result;
    }
    public void Save() => Profile.SaveAll();
    public bool PasswordMatches(string password)
    => Profile.PasswordMatches(LoginMethodsState.LoginMethodType.password, password);
    public VaultItemDescription AddKey(NewKeyChainUnlockArgs args, VaultProfile profile)
    {
        var desc = new VaultItemDescription();
        var item = args.ToVaultItem(desc);
        // Slashes and backslashes are stripped from the profile name, so a name of "A/B" gives
        // "Vault Unlocks/Items/AB".
        item.Description.Properties.Add("PlaceMe", "Vault Unlocks/Items/" + profile.Info.Name.Replace("/", "").Replace("\\", ""));
        desc.Unlocks.Add(new PasswordUnlock() { Password = null });
        desc.Unlocks.Update(item);
        Profile.Store(item.Description);
        return desc;
    }
    public bool HasKey(string id)
        => Profile.ContainsItem(id);


    public bool RemoveKey(string id)
    {
        if (!Profile.ContainsItem(id))
            return false;
        // Picks the deletion path by whether the profile's private data is loaded.
        if (Profile.IsLoaded)
            Profile.DeleteItem(id);
        else
            Profile.DeleteItemUnloaded(id);
        return true;
    }
    public string GetKey(string id)
    {
        if(!Profile.IsLoaded)
            throw new Exception("Keychain is locked.");
        var desc = Profile.GetFromId(id);
        // The item's "Password" value is cast to string, so a value whose Data is not a string
        // throws InvalidCastException.
        return (string)Profile.GetItem(desc).Values["Password"].Data;
    }
    public string DuplicateKey(string id)
        => Profile.DuplicateItem(id);
}
