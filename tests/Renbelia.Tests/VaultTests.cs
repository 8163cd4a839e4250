using Newtonsoft.Json;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.EncryptedFiles;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Utility;

namespace Renbelia.Tests
{
    /// <summary>
    /// Tests in this collection never run in parallel, because every test loads the data folder
    /// through the static DataFolder.
    /// </summary>
    [Collection(nameof(DataFolder))]
    public class VaultTests : IDisposable
    {
        private readonly DataFolder folder = new DataFolder();

        public void Dispose() => folder.Dispose();

        private static string NoteContent(Renbelia.Allatec.Vault.Data.State.VaultProfile vault, string name, string password = null)
        {
            // Single throws if no item, or more than one item, has this name.
            var item = vault.ViewItems().Single(x => x.Name == name);
            return (string)vault.GetItem(item, VaultItemUnlock.VaultItemUnlockType.password, password).Values["Content"].Data;
        }

        [Fact]
        public async Task FreshDataFolder_GetsDefaultVault_ThatKeepsItsItems()
        {
            var state = await DataFolder.Load();
            var vault = Assert.Single(state.Vaults);
            Assert.Equal("Default", vault.Info.Name);
            Assert.True(vault.IsLoaded);
            Assert.Empty(vault.ViewItems());
            DataFolder.Store(vault, new NewNoteArgs("Groceries", "bananas"));
            state.SaveAll();

            state = await DataFolder.Load();
            vault = Assert.Single(state.Vaults);
            Assert.Equal("bananas", NoteContent(vault, "Groceries"));
            Assert.Contains(vault.ViewItems().Single().Id, vault.FileSystem["Notes"].ViewItems());
        }

        [Fact]
        public async Task VaultWithPassword_StartsLocked_AndOpensWithItsPasswordOnly()
        {
            var state = await DataFolder.Load();
            var vault = await state.Vaults.AddNewProfile("Private", "correct horse");
            DataFolder.Store(vault, new NewNoteArgs("Secret", "42"));
            state.SaveAll();

            vault = (await DataFolder.Load()).Vaults.Single(x => x.Info.Name == "Private");
            Assert.False(vault.IsLoaded);
            Assert.False(vault.PasswordMatches(LoginMethodsState.LoginMethodType.password, "wrong"));
            // A wrong password throws and leaves the vault unloaded.
            Assert.ThrowsAny<Exception>(() => vault.LoadAllPrivate(LoginMethodsState.LoginMethodType.password, "wrong"));
            Assert.False(vault.IsLoaded);
            vault.LoadAllPrivate(LoginMethodsState.LoginMethodType.password, "correct horse");
            Assert.Equal("42", NoteContent(vault, "Secret"));
        }

        [Fact]
        public async Task MovedDuplicatedAndDeletedItems_ShowSoAfterReload()
        {
            var state = await DataFolder.Load();
            var vault = state.Vaults.Active;
            var moved = DataFolder.Store(vault, new NewNoteArgs("Moved", "a"));
            var deleted = DataFolder.Store(vault, new NewNoteArgs("Deleted", "b"));
            var archive = vault.FileSystem["Notes"].AddFolder(new[] { "Archive" });
            // Removing an item from the folder tree does not delete it; adding its id to Archive
            // completes the move.
            Assert.True(vault.FileSystem.SearchAndRemoveItem(moved.Id));
            archive.AddItem(moved.Id);
            var copy = vault.DuplicateItem(moved.Id);
            vault.DeleteItem(deleted, true);
            state.SaveAll();

            vault = (await DataFolder.Load()).Vaults.Active;
            Assert.Equal(new[] { "Moved", "Moved" }, vault.ViewItems().Select(x => x.Name));
            // The duplicate lands beside its original in Archive and keeps the same name.
            Assert.Equal(new[] { moved.Id, copy }, vault.FileSystem["Notes"]["Archive"].ViewItems());
            Assert.Empty(vault.FileSystem["Notes"].ViewItems());
            Assert.Equal("a", (string)vault.GetItem(vault.GetFromId(copy)).Values["Content"].Data);
        }

        [Fact]
        public async Task PeliExport_ImportIsDeclinable_AndItemsKeepTheirPasswords()
        {
            var state = await DataFolder.Load();
            var source = state.Vaults.Active;
            var target = await state.Vaults.AddNewProfile("Target");
            var item = DataFolder.Store(source, new NewNoteArgs("Shared", "hello"), "item password");
            using var export = new MemoryStream();
            await source.ExportPeliToStream(new[] { item }, export);

            export.Position = 0;
            // The position is reset because each import reads the stream to its end. A declined
            // import adds nothing.
            Assert.False(await target.ImportFromStream(export, _ => Task.FromResult(false)));
            Assert.Empty(target.ViewItems());
            export.Position = 0;
            Assert.True(await target.ImportFromStream(export, _ => Task.FromResult(true)));
            var imported = target.ViewItems().Single();
            // The item keeps its own password after export and import.
            Assert.ThrowsAny<Exception>(() => target.GetItem(imported, VaultItemUnlock.VaultItemUnlockType.password, "wrong password"));
            Assert.Equal("hello", NoteContent(target, "Shared", "item password"));
        }

        [Fact]
        public async Task FileItem_CopiedThenMovedToAnotherVault_TakesItsFileOnce_AndLeavesItWhileAnotherItemNamesIt_EvenInTrash()
        {
            var state = await DataFolder.Load();
            var content = System.Security.Cryptography.RandomNumberGenerator.GetBytes(50_000);
            var item = await DataFolder.StoreFile(state.Vaults.Active, content);
            var target = await state.Vaults.AddNewProfile("Target");
            // Moves with false leave the item in the source and moves with true remove it. After
            // reload the source holds no items and no files.
            state.Vaults.Active.MoveItem(item, target, state.KeyChain, false);
            state.Vaults.Active.MoveItem(item, target, state.KeyChain, false);
            state.Vaults.Active.MoveItem(item, target, state.KeyChain, true);
            state.SaveAll();

            state = await DataFolder.Load();
            var source = state.Vaults.Single(x => x.Info.Name == "Default");
            Assert.Empty(source.ViewItems());
            Assert.Empty(source.Files.ViewFiles());
            target = state.Vaults.Single(x => x.Info.Name == "Target");
            // After reload the target must load its private data before its items and files can be
            // read.
            target.LoadAllPrivate(LoginMethodsState.LoginMethodType.password);
            // Three items share one stored file, because the content is copied to the target only
            // once.
            Assert.Single(target.Files.ViewFiles());
            Assert.Equal(3, target.ViewItems().Count(x => DataFolder.ReadFile(target, x).SequenceEqual(content)));

            var third = await state.Vaults.AddNewProfile("Third");
            target.DeleteItem(target.ViewItems().First(), true);
            target.MoveItem(target.ViewItems().First(), third, state.KeyChain, true);
            Assert.True(DataFolder.ReadFile(target, target.ViewItems().Single()).SequenceEqual(content));
            target.MoveItem(target.ViewItems().Single(), third, state.KeyChain, true);
            // The trashed item still names the file, so moving the other items away kept the file
            // and restoring this one can still read it.
            target.RestoreItem(target.Trash.ViewTrash().Single().Item2);
            Assert.True(DataFolder.ReadFile(target, target.ViewItems().Single()).SequenceEqual(content));
            target.MoveItem(target.ViewItems().Single(), third, state.KeyChain, true);
            // Once no item in the vault or its trash names the file, moving the last item away
            // removes the file.
            Assert.Empty(target.Files.ViewFiles());
        }

        [Fact]
        public async Task ItemStoredAgainAsAnotherObject_ReplacesIt_AndCopiesKeepTheirOwnData()
        {
            var state = await DataFolder.Load();
            var vault = state.Vaults.Active;
            var item = DataFolder.Store(vault, new NewNoteArgs("Note", "a"));
            // The round trip gives a separate object with the same Id, so Store overwrites instead
            // of adding a second item.
            var loaded = JsonConvert.DeserializeObject<VaultItemDescription>(JsonConvert.SerializeObject(item));
            vault.LoadFromVault(loaded, VaultItemUnlock.VaultItemUnlockType.password);
            loaded.Name = "Renamed";
            Assert.Equal(VaultStoreResponse.ResponseType.overwrote, vault.Store(loaded, null, true).Response);
            Assert.Equal("Renamed", Assert.Single(vault.ViewItems()).Name);
            Assert.Equal("Renamed", vault.GetFromId(item.Id).Name);

            var questionnaire = new NewQuestionnaireArgs() { Values = new List<string> { "Pet?", "Rex" } };
            // Clearing the clone leaves the original list untouched, so Clone copies the values.
            questionnaire.Clone().Clear();
            Assert.Equal(new[] { "Pet?", "Rex" }, questionnaire.Values);
            var data = new VaultItemData(new List<string> { "not cloneable" });
            // Data that cannot be cloned is shared between an item and its clone.
            Assert.Same(data.Data, data.Clone().Data);
        }

        [Fact]
        public async Task FileImportedTwice_IsKeptUnderTwoIndexes()
        {
            var files = new EncryptedFileRegistry(Path.Combine(folder.Home, "files"));
            var hmac = new byte[32];
            await files.Add(new MemoryStream(new byte[] { 1, 2, 3 }), hmac);
            var copy = Path.Combine(folder.Home, "copy");
            File.Copy(files.GetEncryptedFilePath(hmac), copy);
            // Importing a copy of an encrypted file already held adds it under a new index, 1, so
            // two files sit on disk.
            files.Import(copy, false);
            Assert.Equal(new long[] { 0, 1 }, files.ViewFiles().Select(x => x.Key));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder.Home, "files")).Length);
        }

        [Fact]
        public async Task DefaultVaultThatWasDeleted_LeavesTheFirstVaultActive()
        {
            var state = await DataFolder.Load();
            var second = await state.Vaults.AddNewProfile("Second");
            var third = await state.Vaults.AddNewProfile("Third");
            // The default profile is saved before it is deleted. After reload the first vault
            // becomes active because the saved default no longer exists.
            state.Settings.DefaultProfile = third.Id;
            state.SaveLauncherSettings();
            await state.Vaults.DeleteProfile(third);
            state.SaveAll();

            state = await DataFolder.Load();
            Assert.Equal(2, state.Vaults.Count);
            Assert.Same(state.Vaults.First(), state.Vaults.Active);
        }

        [Fact]
        public async Task LockedKeyChain_TakesNewKeys_AndFilesThemWhenUnlocked()
        {
            var state = await DataFolder.Load();
            var vault = await state.Vaults.AddNewProfile("Chained", "long vault password");
            // A key added while the key chain is unloaded is kept back. It is filed under the
            // vault's name in Vault Unlocks once the chain loads again.
            state.KeyChain.Profile.Unload();
            var locked_key = state.KeyChain.AddKey(new NewKeyChainUnlockArgs() { Name = "Vault Unlock", Password = "another" }, vault);
            state.KeyChain.Profile.LoadAllPrivate(LoginMethodsState.LoginMethodType.password);
            Assert.Equal("another", state.KeyChain.GetKey(locked_key.Id));
            Assert.Contains(locked_key.Id, state.KeyChain.Profile.FileSystem["Vault Unlocks"]["Items"]["Chained"].ViewItems());
        }
    }
}
