using BetterLists;
using Bip39Fast.RecoveryCore;
using Newtonsoft.Json;
using Renbelia.Allatec.Vault.Data.State.PublicProfileSettings_;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.EncryptedFiles;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;
using System.Text;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;

namespace Renbelia.Allatec.Vault.Data.State
{
    /// <summary>
    /// One vault, kept in its own folder named by its id: the public info (name, encryption
    /// level), the login methods (one mailbox of every item description per method: password,
    /// OS key...) and the encrypted files. Its items and folder tree are read from a login
    /// method's mailbox when it is unlocked, and are null while it is locked.
    /// </summary>
    public class VaultProfile
    {
        /// <summary>
        /// Null stands for the mailboxes' own default password, which a vault without a password
        /// is locked with.
        /// </summary>
        public static readonly string DefaultVaultPassword = null;
        /// <summary>
        /// Name of the item that holds the folder tree, as LoginMethodsState looks for it.
        /// </summary>
        private const string FILE_SYSTEM_ITEM_NAME = "file_system__special_tag_0246391098942fdsfhgic";
        private const string FILES_FOLDER_NAME = "files";

        public string Id { get; }
        public PublicVaultInfo Info { get; private set; }
        public VirtualFolder<string> FileSystem { get; private set; }
        public EncryptedFileRegistry Files { get; private set; }
        public VaultTrash Trash { get; } = new VaultTrash();
        public bool IsLoaded => vault is not null;
        public bool IsUsingDefaultPassword => PasswordMatches(LoginMethodsState.LoginMethodType.password, DefaultVaultPassword);

        private readonly string folder;
        private LoginMethodsState login_methods;
        private VaultState vault;
        private VaultItemDescription file_system_item;
        /// <summary>
        /// The id of the folder each trashed item was deleted from.
        /// </summary>
        private readonly Dictionary<VaultItemDescription, string> trashed_from = new();

        public VaultProfile(string folder, string id)
        {
            this.folder = folder;
            Id = id;
        }

        public static bool IsProfileId(string id) => Guid.TryParseExact(id, "N", out _);

        public static async Task<VaultProfile> Create(string root_folder, string name, VirtualFolder<string> file_system, string password = null, IOsKeyProvider os_key_provider = null)
        {
            var id = Guid.NewGuid().ToString("N");
            var profile = new VaultProfile(Path.Combine(root_folder, id), id);
            Directory.CreateDirectory(profile.folder);
            profile.Info = new PublicVaultInfo() { Name = name };
            profile.Files = new EncryptedFileRegistry(Path.Combine(profile.folder, FILES_FOLDER_NAME));
            profile.login_methods = new LoginMethodsState();
            profile.vault = new VaultState();
            profile.FileSystem = file_system;
            profile.UpdateFileSystem();
            profile.login_methods.AddLoginMethod(LoginMethodsState.LoginMethodType.password, string.IsNullOrEmpty(password) ? DefaultVaultPassword : password, profile.vault);
            if (os_key_provider is not null && await os_key_provider.IsSupported())
            {
                var secret = await os_key_provider.GetSecureEncryptionKey(id, true);
                if (secret is not null) { profile.AddLoginMethod(LoginMethodsState.LoginMethodType.os_key, secret); }
            }
            profile.SaveAll();
            return profile;
        }

        #region Saving and loading
        public void LoadAllPublic()
        {
            Info = PublicProfileInfoLoader.Load(folder).Result ?? new PublicVaultInfo();
            login_methods = LoginMethodsLoader.Load(folder).Result ?? new LoginMethodsState();
            Files = new EncryptedFileRegistry(Path.Combine(folder, FILES_FOLDER_NAME));
        }

        /// <summary>
        /// Unlocks the vault through a login method; throws when the password does not match.
        /// </summary>
        public void LoadAllPrivate(LoginMethodsState.LoginMethodType login, string password = null)
        {
            vault = login_methods.GetVaultState(login, password ?? DefaultVaultPassword, out file_system_item, out var file_system);
            FileSystem = file_system ?? StandardVaultFileSystem();
            if (file_system_item is null) { UpdateFileSystem(); }
            var filed = FileSystem.ViewAllItemsWithFolders().Select(x => x.Item2).ToHashSet();
            foreach (var item in ViewItems().Where(x => !filed.Contains(x.Id)))
            {
                GetPlacementFolder(item).AddItem(item.Id, true);
            }
        }

        public void Unload()
        {
            vault = null;
            FileSystem = null;
            file_system_item = null;
        }

        public void Save()
        {
            PublicProfileInfoLoader.Save(Info, folder, Info.EncryptionLevel);
            LoginMethodsLoader.Save(login_methods, folder, Info.EncryptionLevel);
        }

        public void SaveAll()
        {
            if (IsLoaded) { UpdateFileSystem(); }
            Save();
        }

        /// <summary>
        /// Writes the folder tree into its item, so it is saved with the login methods.
        /// </summary>
        public void UpdateFileSystem()
        {
            if (!IsLoaded) { throw new Exception("Vault is locked."); }
            if (file_system_item is null)
            {
                var desc = new VaultItemDescription() { Name = FILE_SYSTEM_ITEM_NAME };
                desc.Properties["FileSystem"] = JsonConvert.SerializeObject(FileSystem);
                var item = new NewFileSystemArgs() { Name = FILE_SYSTEM_ITEM_NAME }.ToVaultItem(desc);
                desc.Unlocks.Add(new PasswordUnlock() { Password = null });
                desc.Unlocks.Update(item);
                vault.Store(desc);
                login_methods.AddItem(desc);
                file_system_item = desc;
                return;
            }
            file_system_item.Properties["FileSystem"] = JsonConvert.SerializeObject(FileSystem);
            login_methods.UpdateItem(file_system_item);
        }
        #endregion

        #region Login methods
        public bool HasLoginMethod(LoginMethodsState.LoginMethodType login) => login_methods.HasLoginMethod(login);

        public bool PasswordMatches(LoginMethodsState.LoginMethodType login, string password = null)
            => login_methods.HasLoginMethod(login) && login_methods.PasswordMatches(login, password ?? DefaultVaultPassword);

        public void AddLoginMethod(LoginMethodsState.LoginMethodType login, string password)
            => login_methods.AddLoginMethod(login, password, GetUnlockedVault());

        public void RemoveLoginMethod(LoginMethodsState.LoginMethodType login) => login_methods.RemoveLoginMethod(login);

        public void SetPassword(string password) => login_methods.ChangePassword(GetUnlockedVault(), password);

        public void RemovePassword() => login_methods.RemovePassword(GetUnlockedVault());

        private VaultState GetUnlockedVault() => vault ?? throw new Exception("Vault is locked.");
        #endregion

        #region Items
        /// <summary>
        /// The items (of a folder), without the hidden one that holds the folder tree.
        /// </summary>
        public List<VaultItemDescription> ViewItems(VirtualFolder<string> filter = null) => GetUnlockedVault().ViewItems(filter).Where(x => !x.IsHidden).ToList();

        /// <summary>
        /// The folders, then the items of a folder, each numbered from 0 as the browser's "f" and
        /// "v" drop zones are.
        /// </summary>
        public IEnumerable<VaultDropItem> ViewItemsAndFolders(VirtualFolder<string> folder)
        {
            int folder_index = 0, item_index = 0;
            var ret = new List<VaultDropItem>();
            foreach (var f in folder.ViewFolders()) { ret.Add(new VaultDropItem() { Folder = new Tuple<int, VirtualFolder<string>>(folder_index++, f) }); }
            foreach (var i in ViewItems(folder)) { ret.Add(new VaultDropItem() { VaultItem = new Tuple<int, VaultItemDescription>(item_index++, i) }); }
            return ret;
        }

        public VaultCategory? GetFolderCategory(VirtualFolder<string> folder) => GetBaseCategory(FileSystem, folder);

        public bool ContainsItem(string id) => IsLoaded ? vault.ContainsItem(id) : login_methods.ContainsItem(id);

        public bool ContainsItem(VaultItemDescription item) => GetUnlockedVault().ContainsItem(item);

        public bool IsItemLoaded(VaultItemDescription item) => GetUnlockedVault().IsItemLoaded(item);

        public VaultItemDescription GetFromId(string id) => GetUnlockedVault().GetItem(id);

        public VaultItem GetItem(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock = VaultItemUnlock.VaultItemUnlockType.password, string password = null, bool loadToVault = false)
            => GetUnlockedVault().GetItemData(item, unlock, password, loadToVault);

        public VaultItem LoadFromVault(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock, string password = null, bool loadToVault = false)
            => GetUnlockedVault().LoadFromVault(item, unlock, password, loadToVault);

        public VaultItem UnloadItem(VaultItemDescription item) => GetUnlockedVault().UnloadItem(item);

        /// <summary>
        /// Stores a new item (or overwrites one) and files a new one under the folder its
        /// "PlaceMe" property names, else under its category's folder.
        /// </summary>
        public VaultStoreResponse Store(VaultItemDescription item, string password = null, bool overwrite = false)
        {
            // A locked vault takes new items into its login methods, which need only their public
            // keys; they are filed when the vault is next unlocked.
            if (!IsLoaded && item.Id is null)
            {
                item.SetId();
                login_methods.AddItem(item);
                return new VaultStoreResponse() { Response = VaultStoreResponse.ResponseType.saved_as_new };
            }
            var response = GetUnlockedVault().Store(item, password, overwrite);
            if (response.Response == VaultStoreResponse.ResponseType.saved_as_new)
            {
                login_methods.AddItem(item);
                GetPlacementFolder(item).AddItem(item.Id, true);
            }
            else if (response.Response == VaultStoreResponse.ResponseType.overwrote)
            {
                login_methods.UpdateItem(item);
            }
            return response;
        }

        private VirtualFolder<string> GetPlacementFolder(VaultItemDescription item)
        {
            if (item.Properties.TryGetValue("PlaceMe", out var path))
            {
                return FileSystem.AddFolder(path.Split('/', StringSplitOptions.RemoveEmptyEntries));
            }
            if (item.Section is VaultCategory category && FileSystem.GetFolderByName(GetFolderName(category)) is VirtualFolder<string> category_folder)
            {
                return category_folder;
            }
            return FileSystem;
        }

        /// <summary>
        /// Stores the item's changed data under each of its unlocks, and its description in every
        /// login method.
        /// </summary>
        public void UpdateItem(VaultItem item)
        {
            item.Description.Unlocks.Update(item);
            login_methods.UpdateItem(item.Description);
        }

        /// <summary>
        /// Removes an item from the vault, its folders and its login methods; to_trash keeps it in
        /// the trash until the program closes.
        /// </summary>
        public void DeleteItem(VaultItemDescription item, bool to_trash = false)
        {
            GetUnlockedVault().DeleteItem(item);
            var from = FileSystem.ViewAllItemsWithFolders().FirstOrDefault(x => x.Item2 == item.Id)?.Item1;
            FileSystem.SearchAndRemoveItem(item.Id);
            login_methods.RemoveItem(item);
            if (to_trash)
            {
                Trash.AddItem(item);
                if (from is not null) { trashed_from[item] = from.Id; }
            }
        }

        public void DeleteItem(string id) => DeleteItem(GetFromId(id));

        /// <summary>
        /// Deletes an item of a locked vault; its folder entry goes when the vault is next
        /// unlocked.
        /// </summary>
        public void DeleteItemUnloaded(string id) => login_methods.RemoveItem(id);

        /// <summary>
        /// Puts a trashed item back into the vault, in the folder it was deleted from where that
        /// folder is still there, else where a new item of its kind goes.
        /// </summary>
        public void RestoreItem(VaultItemDescription item)
        {
            Trash.RemoveItem(item);
            item.Id = null;
            Store(item);
            if (trashed_from.Remove(item, out var folder_id) && FileSystem.GetFolderFromIdRecursive(folder_id)?.Item2 is VirtualFolder<string> folder)
            {
                FileSystem.SearchAndRemoveItem(item.Id);
                folder.AddItem(item.Id, true);
            }
        }

        /// <summary>
        /// Returns the id of the copy, which sits in the same folder.
        /// </summary>
        public string DuplicateItem(string id)
        {
            var original = GetFromId(id);
            var new_id = login_methods.DuplicateItem(id);
            var copy = JsonConvert.DeserializeObject<VaultItemDescription>(JsonConvert.SerializeObject(original));
            copy.Id = new_id;
            vault.RestoreItem(copy);
            var folder = FileSystem.ViewAllItemsWithFolders().FirstOrDefault(x => x.Item2 == id)?.Item1 ?? FileSystem;
            folder.AddItem(new_id, true);
            return new_id;
        }

        /// <summary>
        /// Copies an item into another vault; a key chain key it is unlocked with is duplicated
        /// for the copy, and a file item's encrypted file goes with it; the source keeps that file
        /// while another of its items, or one in its Trash, names it.
        /// </summary>
        public void MoveItem(VaultItemDescription item, VaultProfile target, KeyChainState keychain, bool remove_from_source)
        {
            var copy = JsonConvert.DeserializeObject<VaultItemDescription>(JsonConvert.SerializeObject(item));
            copy.Id = null;
            if (copy.Unlocks.Contains(VaultItemUnlock.VaultItemUnlockType.keychain))
            {
                var unlock = (KeyChainUnlock)copy.Unlocks[VaultItemUnlock.VaultItemUnlockType.keychain];
                if (keychain.HasKey(unlock.KeyChainId)) { unlock.KeyChainId = keychain.DuplicateKey(unlock.KeyChainId); }
            }
            target.Store(copy);
            if (IsFileItem(item)) { target.ImportFile(Files.GetEncryptedFilePath(GetHmac(item)), false); }
            if (remove_from_source)
            {
                DeleteItem(item);
                if (IsFileItem(item) && !ViewItems().Concat(Trash.ViewTrash().Select(x => x.Item2)).Any(x => IsFileItem(x) && GetHmac(x).SequenceEqual(GetHmac(item)))) { Files.TryDelete(GetHmac(item), false); }
            }
        }

        private static bool IsFileItem(VaultItemDescription item) => item.Properties.ContainsKey("HMAC");

        /// <summary>
        /// Takes an encrypted file into this vault's files, unless they hold it already.
        /// </summary>
        private void ImportFile(string path, bool move)
        {
            if (!Files.ViewFiles().Any(x => x.Value.SequenceEqual(AesThenHmacFiles.GetEncryptedHmac(path)))) { Files.Import(path, move); }
            else if (move) { File.Delete(path); }
        }

        private static byte[] GetHmac(VaultItemDescription item) => JsonConvert.DeserializeObject<byte[]>(item.Properties["HMAC"]);

        /// <summary>
        /// Descriptions of file items whose file is missing, and indices of files no item names.
        /// </summary>
        public (List<VaultItemDescription> Unmatched_Vault_Items, List<long> Unmatched_Files) GetFilesWithoutVaultItems()
        {
            var file_items = ViewItems(null).Where(x => x.Properties.ContainsKey("HMAC")).ToList();
            var hmacs = file_items.Select(x => JsonConvert.DeserializeObject<byte[]>(x.Properties["HMAC"])).ToList();
            var unmatched_items = file_items.Where((x, i) => !Files.ViewFiles().Any(f => f.Value.SequenceEqual(hmacs[i]))).ToList();
            var unmatched_files = Files.ViewFiles().Where(f => !hmacs.Any(h => h.SequenceEqual(f.Value))).Select(f => f.Key).ToList();
            return (unmatched_items, unmatched_files);
        }
        #endregion

        #region Import and export
        /// <summary>
        /// An export is an 8-byte length of what follows, then parts that each take an 8-byte
        /// length: the zipped JSON of the item descriptions, then the encrypted file of each file
        /// item. Each item's data stays encrypted under its own unlocks.
        /// </summary>
        private byte[] GetExport(IEnumerable<VaultItemDescription> items)
        {
            var payload = Encoding.UTF8.GetBytes(Serializer.SerializeObject(new LoadItem(items.ToList())));
            var files = items.Where(IsFileItem).Select(x => File.ReadAllBytes(Files.GetEncryptedFilePath(GetHmac(x))));
            var body = files.Prepend(payload).SelectMany(x => BitConverter.GetBytes((long)x.Length).Concat(x)).ToArray();
            return BitConverter.GetBytes((long)body.Length).Concat(body).ToArray();
        }

        public long GetExportToStreamLength(IEnumerable<VaultItemDescription> items) => GetExport(items).Length;

        public async Task ExportPeliToStream(IEnumerable<VaultItemDescription> items, Stream stream)
        {
            await stream.WriteAsync(GetExport(items));
        }

        public void ExportToPackets(IEnumerable<VaultItemDescription> items, Action<byte[]> send)
        {
            send(GetExport(items));
        }

        public async Task<bool> ImportFromStream(Stream stream, Func<ImportSummary, Task<bool>> ask_import)
        {
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory);
            return await Import(memory.ToArray(), ask_import);
        }

        /// <summary>
        /// Reads packets until the export's length is in.
        /// </summary>
        public async Task<bool> ImportFromPackets(Func<byte[]> next_packet, Func<ImportSummary, Task<bool>> ask_import)
        {
            var data = new List<byte>();
            while (data.Count < 8 || data.Count < 8 + BitConverter.ToInt64(data.Take(8).ToArray()))
            {
                data.AddRange(await Task.Run(next_packet));
            }
            return await Import(data.ToArray(), ask_import);
        }

        private async Task<bool> Import(byte[] export, Func<ImportSummary, Task<bool>> ask_import)
        {
            using var reader = new BinaryReader(new MemoryStream(export));
            var end = reader.ReadInt64() + 8;
            var load_item = Serializer.DeserializeObject<LoadItem>(Encoding.UTF8.GetString(reader.ReadBytes((int)reader.ReadInt64())));
            var summary = new ImportSummary(load_item.Get<List<VaultItemDescription>>());
            if (!await ask_import(summary)) { return false; }
            foreach (var item in summary.Items)
            {
                item.Id = null;
                Store(item);
            }
            while (reader.BaseStream.Position < end)
            {
                var file = Path.GetTempFileName();
                File.WriteAllBytes(file, reader.ReadBytes((int)reader.ReadInt64()));
                ImportFile(file, true);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Gives each vanity generator target its (empty) results; both targets are searched by
        /// the Banano generator, so their results hold Banano accounts.
        /// </summary>
        public static void PopulateVanityResults(Dictionary<VaultItemType, VanityGenResults> results)
        {
            foreach (var type in new[] { VaultItemType.Banano, VaultItemType.Nano })
            {
                if (!results.ContainsKey(type)) { results.Add(type, VanityGenResults.FromTarget(VaultItemType.Banano_Address)); }
            }
        }
    }
}
