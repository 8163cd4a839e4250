using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Data.State_v2;

namespace Renbelia.Tests
{
    /// <summary>
    /// Tests that load the program's state share the process's HOME, so they run one at a time.
    /// </summary>
    [CollectionDefinition(nameof(DataFolder), DisableParallelization = true)]
    public class DataFolderCollection { }

    /// <summary>
    /// A fresh user data folder: HOME points at a new temporary folder while a test runs.
    /// </summary>
    public class DataFolder : IDisposable
    {
        private readonly string old_home = Environment.GetEnvironmentVariable("HOME");
        public string Home { get; } = Directory.CreateTempSubdirectory().FullName;

        public DataFolder()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Directory.CreateDirectory(Path.Combine(Home, ".config"));
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", old_home);
            Directory.Delete(Home, true);
        }

        public static async Task<PVState> Load()
        {
            var state = new PVState();
            await state.LoadAll();
            return state;
        }

        /// <summary>
        /// Stores a new item the way the save dialog does: its data under a password unlock.
        /// </summary>
        public static VaultItemDescription Store(VaultProfile vault, NewVaultItemArgs args, string password = null)
        {
            var item = args.ToVaultItem(new VaultItemDescription() { Name = args.Name, Section = args.Category, Subsection = args.SubCategory });
            item.Description.Unlocks.Add(new PasswordUnlock() { Password = password });
            item.Description.Unlocks.Update(item);
            vault.Store(item.Description, password);
            return item.Description;
        }
    }
}
