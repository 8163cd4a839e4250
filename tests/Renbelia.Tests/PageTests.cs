using Bip39Fast;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Renbelia.Allatec.Vault.Electron.Interfaces;
using Renbelia.Allatec.Vault.Electron.Pages;
using Renbelia.Allatec.Vault.Services;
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
    public class PageTests : TestContext
    {
        private readonly DataFolder folder = new DataFolder();
        private AppData app_data;
        private IRenderedComponent<MudDialogProvider> dialogs;
        private bool restarted;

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
            JSInterop.Mode = JSRuntimeMode.Loose;
            RenderComponent<MudPopoverProvider>();
            dialogs = RenderComponent<MudDialogProvider>();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            folder.Dispose();
        }

        [Fact]
        public async Task EverySectionRenders()
        {
            await Start();
            foreach (var section in new[] { "dashboard", "vault", "keychain", "generator", "breaker", "guide", "bananoinfo", "settings", "trash" })
            {
                var page = RenderComponent<MainView>(p => p.Add(x => x.Section, section));
                Assert.Contains("mud-carousel", page.Markup);
            }
            Assert.Contains("Trash", RenderComponent<Views.Trash>().Markup);
            Assert.Contains("Start Recovery", RenderComponent<Views.Breaker>().Markup);
            Assert.Contains("Restore Tool", RenderComponent<Restore>().Markup);
        }

        [Fact]
        public async Task Trash_RestoresAnItemIntoItsVault()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            var item = DataFolder.Store(vault, new NewNoteArgs("Recipe", "banana bread"));
            vault.DeleteItem(item, true);
            var trash = RenderComponent<Views.Trash>();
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
            var breaker = RenderComponent<Views.Breaker>();
            var grid = breaker.FindComponent<Bip39GridEntry>().Instance;
            for (int i = 0; i < 24; i++) { grid.Fields[i].Override(i == 5 ? mnemonic[i][..^1] : mnemonic[i]); }
            breaker.FindComponents<MudTextField<string>>().Single(x => x.Instance.Label == "Banano address").Find("input").Change(new Nano.Net.Account(entropy, 0, "ban").Address);

            breaker.FindAll("button").Single(x => x.TextContent.Contains("Start Recovery")).Click();
            breaker.WaitForAssertion(() => Assert.Contains("Job finished", breaker.Markup), TimeSpan.FromSeconds(60));
            var entry = app_data.State.Bip39Recovery.ViewJobs().Single();
            Assert.Equal(string.Join(' ', mnemonic), Words.MnemonicToString(entry.Results.Mnemonic, Bip39Language.English));
            Assert.Contains(string.Join(' ', mnemonic), breaker.Markup);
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

            var page = RenderComponent<Restore>();
            page.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            dialogs.Find("input").Change("wrong password");
            dialogs.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            Assert.False(restarted);
            Assert.Contains("Keychain Password", dialogs.Markup);

            dialogs.Find("input").Change("key chain password");
            dialogs.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            page.WaitForAssertion(() => Assert.True(restarted), TimeSpan.FromSeconds(60));
            var reloaded = (await DataFolder.Load()).Vaults.Active;
            Assert.Equal(new[] { "Before" }, reloaded.ViewItems().Select(x => x.Name));
        }
    }
}
