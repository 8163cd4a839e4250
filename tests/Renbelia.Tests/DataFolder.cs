using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Newtonsoft.Json;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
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

        /// <summary>
        /// Stores a file item as the add menu does: the file encrypted into the vault's files.
        /// </summary>
        public static async Task<VaultItemDescription> StoreFile(VaultProfile vault, byte[] content)
        {
            var path = Path.Combine(Path.GetTempPath(), "photo.bin");
            File.WriteAllBytes(path, content);
            using var input = File.OpenRead(path);
            return Store(vault, await NewFileArgs.CreateAsync("photo.bin", input, vault));
        }

        /// <summary>
        /// A file item's file, decrypted from the vault's files (off the renderer's thread, so a
        /// page test can wait on it).
        /// </summary>
        public static byte[] ReadFile(VaultProfile vault, VaultItemDescription item) => Task.Run(async () =>
        {
            var hmac = JsonConvert.DeserializeObject<byte[]>(item.Properties["HMAC"]);
            var output = Path.GetTempFileName();
            using (var input = File.OpenRead(vault.Files.GetEncryptedFilePath(hmac)))
            {
                await vault.Files.Export(input, hmac, Convert.FromBase64String((string)vault.GetItem(item).Values["Key"].Data), output);
            }
            return File.ReadAllBytes(output);
        }).Result;
    }
}
