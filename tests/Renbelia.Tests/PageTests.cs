using BetterLists;
using Bip39Fast;
using BlazorBarcodeScanner.ZXing.JS;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Renbelia.Allatec.Vault.Electron.Interfaces;
using Renbelia.Allatec.Vault.Electron.Pages;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared;
using Renbelia.Allatec.Vault.Shared.ExpandDivs;
using Renbelia.Allatec.Vault.Shared.Vault;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;
using Renbelia.Allatec.Vault.Shared.Data.State_v2;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility.Bip39;
using System.Diagnostics;
using System.Security.Cryptography;
using Views = Renbelia.Allatec.Vault.Shared.MainView;

namespace Renbelia.Tests
{
    /// <summary>
    /// Pages rendered with the services the program's start registers, on a test data folder.
    /// </summary>
    [Collection(nameof(DataFolder))]
    public class PageTests : BunitContext
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own data folder.
        /// </summary>
        private readonly DataFolder folder = new DataFolder();
        private AppData app_data;
        private IRenderedComponent<MudDialogProvider> dialogs;
        private IRenderedComponent<MudPopoverProvider> popovers;
        private bool restarted;
        /// <summary>
        /// Tests set its Path before any step that opens a pick or save dialog.
        /// </summary>
        private readonly TestFolderPicker folder_picker = new TestFolderPicker();

        /// <summary>
        /// The path the person picks in the host's open and save dialogs.
        /// </summary>
        private class TestFolderPicker : IFolderPicker
        {
            /// <summary>
            /// PickFolder answers with this path's directory, PickFile with this path alone, and
            /// SaveAsFile ignores its title and name and returns the path as is.
            /// </summary>
            public string Path;
            public Task<string> PickFolder() => Task.FromResult(System.IO.Path.GetDirectoryName(Path));
            public Task<string[]> PickFile() => Task.FromResult(new[] { Path });
            public Task<string> SaveAsFile(string title, string file_name) => Task.FromResult(Path);
        }

        /// <summary>
        /// Records a restart in place of restarting; Close does nothing.
        /// </summary>
        private class TestRestart : IRestartSoftware
        {
            public Action OnRestart;
            public bool SupportsRestart => true;
            public void Close() { }
            public void Restart() => OnRestart();
            public void Restart(string[] args) => OnRestart();
        }

        /// <summary>
        /// State is loaded before AddServices because the services are given this AppData; tests
        /// that swap its State are still seen by them.
        /// </summary>
        private async Task Start()
        {
            app_data = new AppData() { State = await DataFolder.Load() };
            Program.AddServices(Services, app_data, new WindowsHello());
            // Registered after AddServices, so these are the ones Microsoft DI returns for a
            // single-service lookup.
            Services.AddSingleton<IRestartSoftware>(new TestRestart() { OnRestart = () => restarted = true });
            Services.AddSingleton<IFolderPicker>(folder_picker);
            // In bUnit's loose mode, JS calls the tests don't set up give defaults in place of
            // throwing.
            JSInterop.Mode = JSRuntimeMode.Loose;
            // Dialogs and popovers render inside these providers, which is why tests search their
            // markup and not the page's.
            popovers = Render<MudPopoverProvider>();
            dialogs = Render<MudDialogProvider>();
        }

        /// <summary>
        /// Runs a call of the page's own script in Node, on a page whose elements print their id
        /// when clicked; gives what was printed.
        /// </summary>
        private static string RunPageScript(string call)
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Tests run from the build output, so the script is found by climbing to the folder
            // that holds the solution file.
            while (!File.Exists(Path.Combine(root.FullName, "Renbelia.sln"))) { root = root.Parent; }
            var script = Path.Combine(root.FullName, "003_RenbeliaAllatecVaultElectron", "src", "wwwroot", "js", "mylib.js");
            // Node has no page, so window is the global object and every element returned by
            // getElementById prints its id when clicked.
            var page = "globalThis.window = globalThis; globalThis.document = { getElementById: id => ({ click: () => console.log(id) }) };";
            // The path goes through JSON so backslashes and quotes stay a valid JavaScript string;
            // the arguments are passed as a list, with no shell quoting.
            using var node = Process.Start(new ProcessStartInfo("node", new[] { "-e", $"{page} require({System.Text.Json.JsonSerializer.Serialize(script)}); {call};" }) { RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard output is read to the end before WaitForExit, so a full pipe cannot stall
            // the child.
            var output = node.StandardOutput.ReadToEnd().Trim();
            node.WaitForExit();
            return output;
        }

        protected override void Dispose(bool disposing)
        {
            // MudBlazor's services can only be disposed asynchronously
            if (!disposing) { return; }
            DisposeAsync().AsTask().GetAwaiter().GetResult();
            // The folder is removed only after the context and its components are gone.
            folder.Dispose();
        }

        [Fact]
        public async Task EverySectionRenders()
        {
            await Start();
            // Each section name with a text that only shows once that section has rendered.
            var sections = new Dictionary<string, string>
            {
                ["dashboard"] = "Allatec Vault Dashboard", ["vault"] = "Your Personal Encrypted Vault",
                ["keychain"] = "Stronger Passwords with Fewer Mistakes", ["generator"] = "Generate Personalized Network Addresses",
                ["breaker"] = "Start Recovery", ["guide"] = "Allatec Vault Walkthrough", ["bananoinfo"] = "Banano Website",
                ["settings"] = "Application Settings", ["trash"] = "The trash is empty.",
            };
            foreach (var (section, text) in sections)
            {
                var page = Render<MainView>(p => p.Add(x => x.Section, section));
                // Rendering may finish asynchronously, so the text is awaited for up to 60
                // seconds.
                await page.WaitForAssertionAsync(() => Assert.Contains(text, page.Markup), TimeSpan.FromSeconds(60));
            }
            Assert.Contains("Restore Tool", Render<Restore>().Markup);
        }

        [Fact]
        public async Task Trash_RestoresAnItemIntoTheFolderItWasDeletedFrom_OrItsTypesFolderWhenThatIsGone()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            var baking = vault.FileSystem["Notes"].AddFolder(new[] { "Baking" });
            // Drafts is removed after its item is deleted, to exercise the fallback to the type's
            // folder.
            var drafts = vault.FileSystem["Notes"].AddFolder(new[] { "Drafts" });
            foreach (var (name, folder) in new[] { ("Recipe", baking), ("Draft", drafts) })
            {
                var item = DataFolder.Store(vault, new NewNoteArgs(name, "banana bread"));
                // Store files the note elsewhere; moving it first makes its folder the place it is
                // deleted from.
                vault.FileSystem.SearchAndRemoveItem(item.Id);
                folder.AddItem(item.Id);
                vault.DeleteItem(item, true);
            }
            vault.FileSystem["Notes"].RemoveFolder(drafts);
            var trash = Render<Views.Trash>();
            Assert.Contains("Recipe", trash.Markup);

            // Buttons are searched again after every click because each restore redraws the list;
            // the loop ends when no Restore button is left.
            while (trash.FindAll("button").FirstOrDefault(x => x.TextContent.Contains("Restore")) is { } restore) { restore.Click(); }
            Assert.Empty(vault.Trash.ViewTrash());
            Assert.DoesNotContain("Recipe", trash.Markup);
            Assert.Equal("Recipe", vault.GetFromId(Assert.Single(baking.ViewItems())).Name);
            // Draft's folder is gone, so it lands directly in Notes.
            Assert.Equal("Draft", vault.GetFromId(Assert.Single(vault.FileSystem["Notes"].ViewItems())).Name);
        }

        [Fact]
        public async Task FileAddedThroughTheAddMenu_IsStored_AndSavedBackOutAsItWas()
        {
            await Start();
            // 100,000 random bytes, so a byte-for-byte match after the round trip is meaningful.
            var content = RandomNumberGenerator.GetBytes(100_000);
            var page = Render<Views.Vault>();
            ClickButton(page, "Add Item to Vault");
            popovers.FindAll(".mud-list-item").Single(x => x.TextContent.Trim() == "File").Click();
            // the page script opens the file input that the page's FileManager holds
            JSInterop.VerifyInvoke("filePick");
            // Calling filePick in Node clicks the element whose id is flpicker.
            Assert.Equal("flpicker", RunPageScript("filePick()"));
            Assert.NotNull(page.Find("input#flpicker"));

            // the upload returns once the save dialog it opens has closed
            var upload = Task.Run(() => page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(content, "photo.bin")));
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Save"), TimeSpan.FromSeconds(60));
            await upload.WaitAsync(TimeSpan.FromSeconds(60));
            var vault = app_data.State.Vaults.Active;
            Assert.Equal("photo.bin", vault.ViewItems().Single().Name);

            // Decrypt asks the picker where to save, so the path is set first.
            folder_picker.Path = Path.Combine(folder.Home, "saved.bin");
            var item = vault.GetItem(vault.ViewItems().Single());
            await page.InvokeAsync(() => page.FindComponent<FileManager>().Instance.Decrypt(item));
            Assert.Equal(content, File.ReadAllBytes(folder_picker.Path));

            // an item whose file is gone fails with a message
            File.Delete(vault.Files.GetEncryptedFilePath(Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(item.Description.Properties["HMAC"])));
            Assert.True(await page.InvokeAsync(() => page.FindComponent<FileManager>().Instance.Decrypt(item)));
        }

        [Fact]
        public async Task FolderHoldingAFolder_ShowsEachOfItsItems()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            vault.FileSystem["Notes"].AddFolder(new[] { "Archive" });
            DataFolder.Store(vault, new NewNoteArgs("First note", "a"));
            DataFolder.Store(vault, new NewNoteArgs("Second note", "b"));
            var browser = Render<VaultBrowser>(p => p.Add(x => x.Folder, vault.FileSystem["Notes"]));
            await browser.WaitForAssertionAsync(() =>
            {
                Assert.Contains("Archive", browser.Markup);
                Assert.Contains("First note", browser.Markup);
                Assert.Contains("Second note", browser.Markup);
            }, TimeSpan.FromSeconds(60));
        }

        [Fact]
        public async Task VaultCreatedWithAPasswordOnTheKeyChain_OpensWithTheKeyChainAfterRestart()
        {
            await Start();
            // Completed by OnCreate, so the test waits for the create to finish and not only for
            // the click.
            var created = new TaskCompletionSource();
            var form = Render<CreateNewVaultExpandDiv>(p => p.Add(x => x.OnCreate, _ => created.SetResult()));
            await form.InvokeAsync(form.Instance.Open);
            form.FindComponents<MudTextField<string>>().Single(x => x.Instance.Label == "Vault Name").Find("input").Change("Savings");
            // Every field labelled "... New Password" gets the same text, so the password and its
            // confirmation match.
            foreach (var field in form.FindComponents<MudTextField<string>>().Where(x => x.Instance.Label.EndsWith("New Password")))
            {
                field.Find("input").Change("long vault password");
            }
            ClickButton(form, "Create");
            await created.Task.WaitAsync(TimeSpan.FromSeconds(60));

            // A fresh load shows the vault exactly as saved; it stays locked until LoadAllPrivate
            // is given the key held on the key chain.
            var state = await DataFolder.Load();
            var vault = state.Vaults.Single(x => x.Info.Name == "Savings");
            Assert.False(vault.IsLoaded);
            vault.LoadAllPrivate(LoginMethodsState.LoginMethodType.password, state.KeyChain.GetKey(vault.Info.KeychainUnlockId));
            Assert.True(vault.IsLoaded);
            // The unlock key is filed under Vault Unlocks, Items, then the vault's name.
            Assert.Contains(vault.Info.KeychainUnlockId, state.KeyChain.Profile.FileSystem["Vault Unlocks"]["Items"]["Savings"].ViewItems());
        }

        [Fact]
        public async Task TermsOfUse_OpenFirstOnANewDataFolder_AndNotOnceAgreedTo()
        {
            await Start();
            Render<Views.Dashboard>();
            await dialogs.WaitForAssertionAsync(() => Assert.Contains("I Consent", dialogs.Markup), TimeSpan.FromSeconds(60));
            Assert.DoesNotContain("Keychain Master Password", dialogs.Markup);
            // Acknowledge stays disabled until the checkbox is ticked.
            Assert.True(dialogs.FindAll("button").Single(x => x.TextContent.Trim() == "Acknowledge").HasAttribute("disabled"));
            dialogs.Find("input[type=checkbox]").Change(true);
            ClickButton(dialogs, "Acknowledge");
            await dialogs.WaitForAssertionAsync(() => Assert.Contains("Keychain Master Password", dialogs.Markup), TimeSpan.FromSeconds(60));
            Assert.DoesNotContain("I Consent", dialogs.Markup);

            // after a restart only the key chain's dialog opens
            app_data.State = await DataFolder.Load();
            Assert.True(app_data.State.Settings.UserHasAgreedToTermsOfService);
            Render<Views.Dashboard>();
            // The dialog opened before the reload is still shown, so the second Dashboard makes
            // two key chain titles, and the terms dialog is not among them.
            await dialogs.WaitForAssertionAsync(() => Assert.Equal(2, dialogs.FindAll(".mud-dialog-title").Count(x => x.TextContent.Contains("Keychain Master Password"))), TimeSpan.FromSeconds(60));
            Assert.DoesNotContain("I Consent", dialogs.Markup);
        }

        [Fact]
        public async Task Breaker_RecoversAMisspelledWord_AndShowsTheMnemonic()
        {
            await Start();
            // 64 hex digits are 32 bytes (256 bits), which BIP39 turns into 24 words.
            var entropy = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";
            var mnemonic = new dotnetstandard_bip39.BIP39().EntropyToMnemonic(entropy, dotnetstandard_bip39.BIP39Wordlist.English).Split(' ');
            var breaker = Render<Views.Breaker>();
            var grid = breaker.FindComponent<Bip39GridEntry>().Instance;
            // Word 5 loses its last letter ([..^1]); the other 23 are entered as they are.
            await breaker.InvokeAsync(() => { for (int i = 0; i < 24; i++) { grid.Fields[i].Override(i == 5 ? mnemonic[i][..^1] : mnemonic[i]); } });
            // The address built at index 0 from the same hex string gives the recovery something
            // to check candidates against.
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
            // Restore points use the key chain password given here, so the restore dialog accepts
            // only that one.
            restore_points.Initialize("key chain password");
            var vault = app_data.State.Vaults.Active;
            DataFolder.Store(vault, new NewNoteArgs("Before", "kept"));
            app_data.State.SaveAll();
            // The point is taken after "Before" is saved and before "After" is, so restoring must
            // drop "After".
            restore_points.AddRestorePoint(PVState.DataFolder, "test");
            DataFolder.Store(vault, new NewNoteArgs("After", "lost"));
            app_data.State.SaveAll();

            var page = Render<Restore>();
            page.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            dialogs.Find("input").Change("wrong password");
            dialogs.FindAll("button").Single(x => x.TextContent == "Restore").Click();
            // A wrong password neither restarts nor closes the dialog.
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
            // Single makes the click fail unless exactly one button has that trimmed text.
            fragment.FindAll("button").Single(x => x.TextContent.Trim() == text).Click();
        }

        [Fact]
        public async Task ItemsExportedToAFile_ImportIntoAnotherVault()
        {
            await Start();
            var source = app_data.State.Vaults.Active;
            var content = RandomNumberGenerator.GetBytes(100_000);
            // A note and a 100,000-byte file, so the export covers both kinds of item.
            var items = new List<VaultItemDescription> { DataFolder.Store(source, new NewNoteArgs("Exported", "by file")), await DataFolder.StoreFile(source, content) };
            folder_picker.Path = Path.Combine(folder.Home, "export.peli");
            var dialog_service = Services.GetRequiredService<IDialogService>();
            await dialogs.InvokeAsync(() => dialog_service.Show<Export_Dialog>("Export", new DialogParameters() { ["Items"] = items }));
            ClickButton(dialogs, "To File");
            await dialogs.WaitForAssertionAsync(() => Assert.True(File.Exists(folder_picker.Path)), TimeSpan.FromSeconds(60));

            var target = await app_data.State.Vaults.AddNewProfile("Target");
            // The new profile is made active so the import lands in it, apart from the source.
            app_data.State.Vaults.Active = target;
            await dialogs.InvokeAsync(() => dialog_service.Show<Import_Dialog>("Import"));
            ClickButton(dialogs, "From Export");
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Import"), TimeSpan.FromSeconds(60));
            await dialogs.WaitForAssertionAsync(() => Assert.Equal(content, DataFolder.ReadFile(target, target.ViewItems().Single(x => x.Name == "photo.bin"))), TimeSpan.FromSeconds(60));
            Assert.Equal("by file", (string)target.GetItem(target.ViewItems().Single(x => x.Name == "Exported")).Values["Content"].Data);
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
                // The image source is a data URL; the text after its first comma is the base64
                // image.
                var text = BarcodeReader.Decode(Convert.FromBase64String(image[(image.IndexOf(',') + 1)..]));
                // the last part opens the confirmation, so the read is not awaited
                _ = importer.InvokeAsync(() => importer.FindComponent<BarcodeReader>().Instance.OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = text }));
            }
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Import"), TimeSpan.FromSeconds(60));
            await dialogs.WaitForAssertionAsync(() => Assert.Equal("By QR", target.ViewItems().Single().Name), TimeSpan.FromSeconds(60));
            Assert.Equal("scanned", (string)target.GetItem(target.ViewItems().Single()).Values["Content"].Data);
        }

        [Fact]
        public async Task ItemsSentOverTheLocalNetwork_AreImportedByAnotherAppThatScansTheCode()
        {
            // Set before Start, so it is in place before any service is registered.
            Environment.SetEnvironmentVariable("ALLATEC_VAULT_LAN_ROUTE_ADDRESS", "127.0.0.1");
            await Start();
            var source = app_data.State.Vaults.Active;
            // 300,000 bytes, larger than the file used for the file export.
            var content = RandomNumberGenerator.GetBytes(300_000);
            var items = new List<VaultItemDescription> { DataFolder.Store(source, new NewNoteArgs("Sent", "over the network")), await DataFolder.StoreFile(source, content) };
            var dialog_service = Services.GetRequiredService<IDialogService>();
            await dialogs.InvokeAsync(() => dialog_service.Show<Export_Dialog>("Export", new DialogParameters() { ["Items"] = items }));
            ClickButton(dialogs, "Local Network");
            // Last picks the exporter added by the Local Network step.
            var image = dialogs.FindComponents<QrCodeExporter>().Last().Find("img").GetAttribute("src");
            var code = BarcodeReader.Decode(Convert.FromBase64String(image[(image.IndexOf(',') + 1)..]));

            // another app, with its own data folder, scans the code
            using var other_folder = new DataFolder();
            var other_state = await DataFolder.Load();
            Environment.SetEnvironmentVariable("HOME", folder.Home);
            await using var other = new BunitContext();
            Program.AddServices(other.Services, new AppData() { State = other_state }, new WindowsHello());
            other.JSInterop.Mode = JSRuntimeMode.Loose;
            other.Render<MudPopoverProvider>();
            var other_dialogs = other.Render<MudDialogProvider>();
            var importer = other.Render<QrImporter>();
            await importer.InvokeAsync(importer.Instance.Start);
            // it scans once this app listens, as a person holding up a phone would
            Assert.True(SpinWait.SpinUntil(() => System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(x => x.Port == 58970), TimeSpan.FromSeconds(60)));
            // Not awaited: the scan opens the import confirmation, which must be clicked before it
            // returns.
            _ = importer.InvokeAsync(() => importer.FindComponent<BarcodeReader>().Instance.OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = code }));
            await other_dialogs.WaitForAssertionAsync(() => ClickButton(other_dialogs, "Import"), TimeSpan.FromSeconds(60));

            var target = other_state.Vaults.Active;
            await other_dialogs.WaitForAssertionAsync(() => Assert.Equal(content, DataFolder.ReadFile(target, target.ViewItems().Single(x => x.Name == "photo.bin"))), TimeSpan.FromSeconds(60));
            Assert.Equal("over the network", (string)target.GetItem(target.ViewItems().Single(x => x.Name == "Sent")).Values["Content"].Data);
        }

        [Fact]
        public async Task AddPanels_KeepWhatWasTyped_WhenTheSaveIsCancelled_AndStartAgainWithTheirDefaultTitle()
        {
            await Start();
            var form = Render<AddForm_ExpandDiv>();
            await form.InvokeAsync(form.Instance.Open);
            form.FindComponents<MudTextField<string>>().First(x => x.Instance.Label == "Name").Find("input").Change("Phone numbers");
            // Submit opens a confirmation, so it is awaited only after that dialog's Cancel is
            // clicked.
            var saving = form.InvokeAsync(form.Instance.Submit);
            await dialogs.WaitForAssertionAsync(() => dialogs.FindAll("button").Last(x => x.TextContent.Trim() == "Cancel").Click(), TimeSpan.FromSeconds(60));
            await saving;
            // Drawn again so the field shows the state after the cancel.
            form.Render();
            Assert.Equal("Phone numbers", form.FindComponents<MudTextField<string>>().First(x => x.Instance.Label == "Name").Instance.Text);

            var questionnaire = Render<AddQuestionnaire_ExpandDiv>();
            await questionnaire.InvokeAsync(questionnaire.Instance.Open);
            // Opened and closed before submitting, so the default title is restored on a fresh
            // start.
            await questionnaire.InvokeAsync(questionnaire.Instance.Close);
            var args = new NewQuestionnaireArgs();
            saving = questionnaire.InvokeAsync(() => questionnaire.Instance.Submit(args));
            await dialogs.WaitForAssertionAsync(() => dialogs.FindAll("button").Last(x => x.TextContent.Trim() == "Cancel").Click(), TimeSpan.FromSeconds(60));
            await saving;
            // The untouched args take the panel's default title.
            Assert.Equal("My Questionnaire", args.Name);
        }

        [Fact]
        public async Task RecoveryGrid_PasteWithALeadingSpace_FillsEachField_AndAWordTypedWithASpaceLeavesTheNext()
        {
            await Start();
            // 64 sevens are 32 bytes, giving 24 words.
            var words = new dotnetstandard_bip39.BIP39().EntropyToMnemonic(new string('7', 64), dotnetstandard_bip39.BIP39Wordlist.English).Split(' ');
            var breaker = Render<Views.Breaker>();
            var grid = breaker.FindComponent<Bip39GridEntry>().Instance;
            // A leading space is dropped; the pasted words fill every field from the first one,
            // not from field 3.
            await breaker.InvokeAsync(() => grid.Fields[3].DisplayText = " " + string.Join(' ', words));
            Assert.Equal(words, grid.Fields.Select(x => x.Text));
            // The trailing space ends the word in field 4 and leaves field 5 as it was.
            await breaker.InvokeAsync(() => grid.Fields[4].DisplayText = "abandon ");
            Assert.Equal("abandon", grid.Fields[4].Text);
            Assert.Equal(words[5], grid.Fields[5].Text);
        }

        [Fact]
        public async Task Views_FollowTheirParameters_WhateverTheirOrder()
        {
            await Start();
            Microsoft.AspNetCore.Components.RenderFragment footer = b => b.AddContent(0, "Footer title");
            Assert.Contains("Footer title", Render<Bip39ResultsView>(p => p.Add(x => x.Bip39ResultsFooterTitle, footer)).Markup);
            Assert.DoesNotContain("Footer title", Render<Bip39ResultsView>(p => p.Add(x => x.Bip39ResultsFooterTitle, footer).Add(x => x.DisableFooter, true)).Markup);

            var exporter = Render<QrCodeExporter>(p => p.Add(x => x.Payload, "raw payload").Add(x => x.ConvertToJson, false));
            Assert.Equal("raw payload", exporter.FindComponent<QrCodeDisplay>().Instance.Payload);

            var login = Render<VaultLoginView>(p => p.Add(x => x.Login, new NewLoginArgs() { Username = "alice" }));
            // Drawn again with a new Login; the field must follow the new value, not keep the old
            // one.
            login.Render(p => p.Add(x => x.Login, new NewLoginArgs() { Username = "bob" }));
            Assert.Equal("bob", login.FindComponents<MudTextField<string>>().Single(x => x.Instance.Label == "Username").Instance.Text);

            string bound = null;
            var address = new Nano.Net.Account(new string('0', 64), 0, "ban").Address;
            var title = Render<VaultItemTitleSelect>(p => p.Add(x => x.PublicId, address).Add(x => x.Type, Bip39Fast.RecoveryCore.VaultItemType.Banano_Address).Add(x => x.ValueChanged, value => bound = value));
            // With no choice made, the selector binds the first title option for that address and
            // type.
            await title.WaitForAssertionAsync(() => Assert.Equal(NewVaultItemArgs.TitleOptions(address, Bip39Fast.RecoveryCore.VaultItemType.Banano_Address).First().Value, bound), TimeSpan.FromSeconds(60));

            // A pattern made only of lookaheads still marks text: two marked spans here.
            var highlight = Render<RegexHighlight>(p => p.Add(x => x.Text, "ban_1ab_cd").Add(x => x.Pattern, "(?=.*ab)(?=.*(cd))"));
            Assert.Equal(2, highlight.FindAll("mark").Count);
        }

        [Fact]
        public async Task ItemPasswordRemoved_TakesItsHint_AndKeepsItsDescription()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            var description = DataFolder.Store(vault, new NewNoteArgs("Guarded", "x"), "long item password");
            description.TextDescription = "shopping";
            description.PasswordHint = "the usual";
            // The item was stored with a password, so it is opened with that same password.
            var item = vault.GetItem(description, Renbelia.Allatec.Vault.Data.State.Recovery.VaultItemUnlock.VaultItemUnlockType.password, "long item password", true);
            var info = Render<VaultItemInfo>(p => p.Add(x => x.Item, item).Add(x => x.Vault, vault).Add(x => x.Refresh, () => { }));
            ClickButton(info, "Remove Password");
            Assert.False(description.HasPassword);
            Assert.Equal("shopping", description.TextDescription);
            // The hint goes with the password, while the text description stays.
            Assert.Null(description.PasswordHint);
        }

        [Fact]
        public async Task CryptoKeyPreviewPicked_StaysWhenItsValuesAreDrawnAgain()
        {
            await Start();
            var vault = app_data.State.Vaults.Active;
            var description = DataFolder.Store(vault, NewBananoAccountArgs.FromSeed(new string('0', 64), 0));
            var item = vault.GetItem(description);
            var info = Render<VaultItemInfo>(p => p.Add(x => x.Item, item).Add(x => x.Vault, vault).Add(x => x.Refresh, () => { }));
            // Opens the preview selector so Masked can be picked from its popover.
            info.Find(".mud-input-control.mud-select").Click();
            popovers.FindAll(".mud-list-item").Single(x => x.TextContent.Trim() == "Masked").Click();
            // Drawn a second time with the same item; the pick must survive that, which is checked
            // on the saved copy.
            Render<VaultItemInfo>(p => p.Add(x => x.Item, item).Add(x => x.Vault, vault).Add(x => x.Refresh, () => { }));
            Assert.Equal("********************************", (await DataFolder.Load()).Vaults.Active.ViewItems().Single().Preview);
        }

        [Fact]
        public async Task QrImport_AfterASetThatFails_ScansAgain()
        {
            await Start();
            var importer = Render<QrImporter>();
            await importer.InvokeAsync(importer.Instance.Start);
            Task Scan(string text) => importer.InvokeAsync(() => importer.FindComponent<BarcodeReader>().Instance.OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = text }));

            // One part holding text that is not an export produces an error; the next scan must
            // still be read.
            await Scan(QrExport.CreateExport("not an export").Single());
            Assert.Contains("Error reading QR code", importer.Markup);
            var note = new VaultItemDescription() { Name = "Scanned" };
            var scanning = Scan(QrExport.CreateExport(Serializer.SerializeObject(new QrExportTop(new List<VaultItemDescription> { note }))).Single());
            // Cancelling the confirmation imports nothing.
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Cancel"), TimeSpan.FromSeconds(60));
            await scanning;
            Assert.Empty(app_data.State.Vaults.Active.ViewItems());
        }

        /// <summary>
        /// A "Starts With" search's group of results, as the generator page adds it.
        /// </summary>
        private VanityQuery AddSearch(Bip39Fast.RecoveryCore.VaultItemType type, string phrase)
        {
            var search = IRegexSearch.FromName("Starts With", BaseRegexSearchSettings.Banano);
            search.KeyPhrase = phrase;
            var query = new VanityQuery { VanityRegex = search.GetRegex() };
            app_data.State.VanityResults[type].TryAddGroup(query);
            return query;
        }

        [Fact]
        public async Task VanityResults_AllTickedThenOneUnticked_ClearOnlyTheTickedOnes()
        {
            await Start();
            var type = Bip39Fast.RecoveryCore.VaultItemType.Banano;
            var query = AddSearch(type, "1");
            var results = app_data.State.VanityResults[type];
            // Three accounts, indices 0 to 2 from the zero seed, all under the same search.
            for (uint i = 0; i < 3; i++)
            {
                var result = NewBananoAccountArgs.FromSeed(new string('0', 64), i);
                result.Vanity = query;
                results.Add(result, out _);
            }
            var dialog_service = Services.GetRequiredService<IDialogService>();
            await dialogs.InvokeAsync(() => dialog_service.Show<VanityAccounts_Dialog>("Results", new DialogParameters()
            {
                ["Vanity"] = query, ["VaultItemType"] = type,
                ["Delete"] = new Func<KeyValuePair<VanityQuery, NewVaultItemArgs>, bool>(x => results.Remove(x.Key, x.Value)),
            }));
            // The first box ticks every result and the second unticks one, so two of the three are
            // cleared and one stays.
            dialogs.FindAll("input[type=checkbox]")[0].Change(true);
            dialogs.FindAll("input[type=checkbox]")[1].Change(false);
            ClickButton(dialogs, "Clear Selected");
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Confirm"), TimeSpan.FromSeconds(60));
            await dialogs.WaitForAssertionAsync(() => Assert.Single(results.GetResults(query)), TimeSpan.FromSeconds(60));
        }

        [Fact]
        public async Task Generator_WhoseLastSearchIsRemoved_Stops()
        {
            await Start();
            var type = Bip39Fast.RecoveryCore.VaultItemType.Banano;
            var state = app_data.State;
            state.VanityQueryRequests[type].TryAdd(AddSearch(type, "zzzzzz"));
            state.UpdateRunningVanityQueries();
            state.Runtime.VanityGenerator.Start(VanityGenSettings.ComputeMethod.cpu, type, state.Runtime.RunningVanities[type], state.VanityResults[type]);
            // The generator must be running before the page is shown, or the stop below would
            // prove nothing.
            Assert.True(SpinWait.SpinUntil(() => state.Runtime.VanityGenerator.IsRunning, TimeSpan.FromSeconds(60)));

            var page = Render<Views.Generator>(p => p.Add(x => x.VaultItemType, type));
            // Removes the only search the generator was running.
            ClickButton(page, "Delete");
            await dialogs.WaitForAssertionAsync(() => ClickButton(dialogs, "Remove"), TimeSpan.FromSeconds(60));
            await page.WaitForAssertionAsync(() => Assert.False(state.Runtime.VanityGenerator.IsRunning), TimeSpan.FromSeconds(60));
        }

        [Fact]
        public async Task VaultMadeWithTheOsKey_OpensWithItAfterReload()
        {
            await Start();
            var os_key = Services.GetRequiredService<IOsKeyProvider>();
            // The vault gets a password and the OS key as login methods.
            var vault = await app_data.State.Vaults.AddNewProfile("Hello", "a password", os_key);
            Assert.True(vault.HasLoginMethod(LoginMethodsState.LoginMethodType.os_key));
            app_data.State.SaveAll();

            vault = (await DataFolder.Load()).Vaults.Single(x => x.Info.Name == "Hello");
            Assert.False(vault.IsLoaded);
            // The key comes from the provider by vault id, not from the saved state.
            var key = await os_key.GetSecureEncryptionKey(vault.Id, false);
            Assert.True(vault.PasswordMatches(LoginMethodsState.LoginMethodType.os_key, key));
            vault.LoadAllPrivate(LoginMethodsState.LoginMethodType.os_key, key);
            Assert.True(vault.IsLoaded);
        }
    }
}
