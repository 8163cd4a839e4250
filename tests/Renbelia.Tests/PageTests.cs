using BetterLists;
using Bip39Fast;
using BlazorBarcodeScanner.ZXing.JS;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Renbelia.Allatec.Vault.Electron.Interfaces;
using Renbelia.Allatec.Vault.Electron.Pages;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State_v2;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility.Bip39;
using Views = Renbelia.Allatec.Vault.Shared.MainView;

namespace Renbelia.Tests
{
    /// <summary>
    /// Pages rendered with the services the program's start registers, on a test data folder.
    /// </summary>
    [Collection(nameof(DataFolder))]
    public class PageTests : BunitContext
    {
        private readonly DataFolder folder = new DataFolder();
        private AppData app_data;
        private IRenderedComponent<MudDialogProvider> dialogs;
        private bool restarted;
        private readonly TestFolderPicker folder_picker = new TestFolderPicker();

        /// <summary>
        /// The path the person picks in the host's open and save dialogs.
        /// </summary>
        private class TestFolderPicker : IFolderPicker
        {
            public string Path;
            public Task<string> PickFolder() => Task.FromResult(System.IO.Path.GetDirectoryName(Path));
            public Task<string[]> PickFile() => Task.FromResult(new[] { Path });
            public Task<string> SaveAsFile(string title, string file_name) => Task.FromResult(Path);
        }

        private class TestRestart : IRestartSoftware
        {
            public Action OnRestart;
            public bool SupportsRestart => true;
            public void Close() { }
            public void Restart() => OnRestart();
            public void Restart(string[] args) => OnRestart();
        }

        private async Task Start()
        {
            app_data = new AppData() { State = await DataFolder.Load() };
            Program.AddServices(Services, app_data, new WindowsHello());
            Services.AddSingleton<IRestartSoftware>(new TestRestart() { OnRestart = () => restarted = true });
            Services.AddSingleton<IFolderPicker>(folder_picker);
            JSInterop.Mode = JSRuntimeMode.Loose;
            Render<MudPopoverProvider>();
            dialogs = Render<MudDialogProvider>();
        }

        protected override void Dispose(bool disposing)
        {
            // MudBlazor's services can only be disposed asynchronously
            if (!disposing) { return; }
            DisposeAsync().AsTask().GetAwaiter().GetResult();
            folder.Dispose();
        }

        [Fact]
        public async Task EverySectionRenders()
        {
            await Start();
            foreach (var section in new[] { "dashboard", "vault", "keychain", "generator", "breaker", "guide", "bananoinfo", "settings", "trash" })
            {
                var page = Render<MainView>(p => p.Add(x => x.Section, section));
                Assert.Contains("mud-carousel", page.Markup);
            }
            Assert.Contains("Trash", Render<Views.Trash>().Markup);
            Assert.Contains("Start Recovery", Render<Views.Breaker>().Markup);
            Assert.Contains("Restore Tool", Render<Restore>().Markup);
        }

        [Fact]
        public async Task Trash_RestoresAnItemIntoItsVault()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            var item = DataFolder.Store(vault, new NewNoteArgs("Recipe", "banana bread"));
            vault.DeleteItem(item, true);
            var trash = Render<Views.Trash>();
            Assert.Contains("Recipe", trash.Markup);

            trash.FindAll("button").Single(x => x.TextContent.Contains("Restore")).Click();
            Assert.Equal("Recipe", vault.ViewItems().Single().Name);
            Assert.Empty(vault.Trash.ViewTrash());
            Assert.DoesNotContain("Recipe", trash.Markup);
        }

        [Fact]
        public async Task Breaker_RecoversAMisspelledWord_AndShowsTheMnemonic()
        {
            await Start();
            var entropy = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";
            var mnemonic = new dotnetstandard_bip39.BIP39().EntropyToMnemonic(entropy, dotnetstandard_bip39.BIP39Wordlist.English).Split(' ');
            var breaker = Render<Views.Breaker>();
            var grid = breaker.FindComponent<Bip39GridEntry>().Instance;
            await breaker.InvokeAsync(() => { for (int i = 0; i < 24; i++) { grid.Fields[i].Override(i == 5 ? mnemonic[i][..^1] : mnemonic[i]); } });
            breaker.FindComponents<MudTextField<string>>().Single(x => x.Instance.Label == "Banano address").Find("input").Change(new Nano.Net.Account(entropy, 0, "ban").Address);

            breaker.FindAll("button").Single(x => x.TextContent.Contains("Start Recovery")).Click();
            await breaker.WaitForAssertionAsync(() => Assert.Contains(string.Join(' ', mnemonic), breaker.Markup), TimeSpan.FromSeconds(60));
            var entry = app_data.State.Bip39Recovery.ViewJobs().Single();
            Assert.Equal(string.Join(' ', mnemonic), Words.MnemonicToString(entry.Results.Mnemonic, Bip39Language.English));
            Assert.Contains("Job finished", breaker.Markup);
        }

        [Fact]
        public async Task RestorePage_RestoresWithTheKeyChainPassword_AndRefusesAnother()
        {
            await Start();
            var restore_points = Services.GetRequiredService<RestorePointsState>();
            restore_points.Initialize("key chain password");
            var vault = app_data.State.Vaults.Active;
            DataFolder.Store(vault, new NewNoteArgs("Before", "kept"));
            app_data.State.SaveAll();
            restore_points.AddRestorePoint(PVState.DataFolder, "test");
            DataFolder.Store(vault, new NewNoteArgs("After", "lost"));
            app_data.State.SaveAll();

            var page = Render<Restore>();
            page.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            dialogs.Find("input").Change("wrong password");
            dialogs.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            Assert.False(restarted);
            Assert.Contains("Keychain Password", dialogs.Markup);

            dialogs.Find("input").Change("key chain password");
            dialogs.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            await page.WaitForAssertionAsync(() => Assert.True(restarted), TimeSpan.FromSeconds(60));
            var reloaded = (await DataFolder.Load()).Vaults.Active;
            Assert.Equal(new[] { "Before" }, reloaded.ViewItems().Select(x => x.Name));
        }

        private void ClickButton<T>(IRenderedComponent<T> fragment, string text) where T : Microsoft.AspNetCore.Components.IComponent
        {
            fragment.FindAll("button").Single(x => x.TextContent.Trim() == text).Click();
        }

        [Fact]
        public async Task ItemsExportedToAFile_ImportIntoAnotherVault()
        {
            await Start();
            var source = app_data.State.Vaults.Active;
            var item = DataFolder.Store(source, new NewNoteArgs("Exported", "by file"));
            folder_picker.Path = Path.Combine(folder.Home, "export.peli");
            var dialog_service = Services.GetRequiredService<IDialogService>();
            await dialogs.InvokeAsync(() => dialog_service.Show<Export_Dialog>("Export", new DialogParameters() { ["Items"] = new List<VaultItemDescription> { item } }));
            ClickButton(dialogs, "To File");
            await dialogs.WaitForAssertionAsync(() => Assert.True(File.Exists(folder_picker.Path)), TimeSpan.FromSeconds(60));

            var target = await app_data.State.Vaults.AddNewProfile("Target");
            app_data.State.Vaults.Active = target;
            await dialogs.InvokeAsync(() => dialog_service.Show<Import_Dialog>("Import"));
            ClickButton(dialogs, "From Export");
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Import"), TimeSpan.FromSeconds(60));
            await dialogs.WaitForAssertionAsync(() => Assert.Single(target.ViewItems()), TimeSpan.FromSeconds(60));
            Assert.Equal("by file", (string)target.GetItem(target.ViewItems().Single()).Values["Content"].Data);
        }

        [Fact]
        public async Task QrExport_ReadBackFromItsImages_ImportsTheSameItems()
        {
            await Start();
            var source = app_data.State.Vaults.Active;
            var item = DataFolder.Store(source, new NewNoteArgs("By QR", "scanned"));
            var target = await app_data.State.Vaults.AddNewProfile("Target");
            app_data.State.Vaults.Active = target;
            var importer = Render<QrImporter>();
            await importer.InvokeAsync(importer.Instance.Start);

            // each part of the export as the QR code the program shows, read back from its image
            foreach (var part in QrExport.CreateExport(Serializer.SerializeObject(new QrExportTop(new List<VaultItemDescription> { item })), 1000))
            {
                var image = Render<QrCodeDisplay>(p => p.Add(x => x.Payload, part)).Find("img").GetAttribute("src");
                var text = BarcodeReader.Decode(Convert.FromBase64String(image[(image.IndexOf(',') + 1)..]));
                Assert.Equal(part, text);
                // the last part opens the confirmation, so the read is not awaited
                _ = importer.InvokeAsync(() => importer.FindComponent<BarcodeReader>().Instance.OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = text }));
            }
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Import"), TimeSpan.FromSeconds(60));
            await dialogs.WaitForAssertionAsync(() => Assert.Equal("By QR", target.ViewItems().Single().Name), TimeSpan.FromSeconds(60));
            Assert.Equal("scanned", (string)target.GetItem(target.ViewItems().Single()).Values["Content"].Data);
        }

        [Fact]
        public async Task VaultMadeWithTheOsKey_OpensWithItAfterReload_UntilTheKeyIsRemoved()
        {
            await Start();
            var os_key = Services.GetRequiredService<IOsKeyProvider>();
            var vault = await app_data.State.Vaults.AddNewProfile("Hello", "a password", os_key);
            Assert.True(vault.HasLoginMethod(LoginMethodsState.LoginMethodType.os_key));
            app_data.State.SaveAll();

            vault = (await DataFolder.Load()).Vaults.Single(x => x.Info.Name == "Hello");
            Assert.False(vault.IsLoaded);
            var key = await os_key.GetSecureEncryptionKey(vault.Id, false);
            Assert.True(vault.PasswordMatches(LoginMethodsState.LoginMethodType.os_key, key));
            vault.LoadAllPrivate(LoginMethodsState.LoginMethodType.os_key, key);
            Assert.True(vault.IsLoaded);

            await os_key.RemoveKey(vault.Id);
            Assert.Null(await os_key.GetSecureEncryptionKey(vault.Id, false));
        }
    }
}
