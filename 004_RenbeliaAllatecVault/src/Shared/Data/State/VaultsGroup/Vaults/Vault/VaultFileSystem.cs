using BetterLists;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault
{
    /// <summary>
    /// The folder trees a new vault starts with. A standard vault has one fixed folder per
    /// category, named after it; the key chain keeps its keys under "Vault Unlocks".
    /// </summary>
    public static class VaultFileSystem
    {
        public enum VaultCategory
        {
            Contacts,
            Crypto_Keys,
            Files,
            Forms,
            Logins,
            Notes,
            Questionnaires
        }

        public static string GetFolderName(VaultCategory category) => category.ToString().Replace('_', ' ');

        public static VirtualFolder<string> StandardVaultFileSystem()
        {
            var root = new VirtualFolder<string>() { Name = "Vault", CanModifyFolder = false };
            foreach (var category in Enum.GetValues<VaultCategory>())
            {
                root.AddFolder(new VirtualFolder<string>() { Name = GetFolderName(category), CanModifyFolder = false });
            }
            return root;
        }

        public static VirtualFolder<string> KeyChainFileSystem()
        {
            var root = new VirtualFolder<string>() { Name = "Key Chain", CanModifyFolder = false };
            root.AddFolder(new VirtualFolder<string>() { Name = "Vault Unlocks", CanModifyFolder = false });
            return root;
        }

        /// <summary>
        /// The category of the top folder that holds the given folder, or null when it is not
        /// under a category folder.
        /// </summary>
        public static VaultCategory? GetBaseCategory(VirtualFolder<string> base_, VirtualFolder<string> folder)
        {
            var path = folder.GetFolderPath(base_);
            if (path is null || path.Count < 2) { return null; }
            foreach (var category in Enum.GetValues<VaultCategory>())
            {
                if (GetFolderName(category) == path[1].Name) { return category; }
            }
            return null;
        }
    }
}
