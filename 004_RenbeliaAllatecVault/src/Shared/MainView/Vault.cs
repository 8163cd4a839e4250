/*
 * Builds the vault page: an info panel, a vault selector with a New Vault toggle, an add-item
 * menu, a cleanup component, one expandable form per item kind and a browser listing the vault's
 * contents. The render tree captures the child component instances into fields, and menu and event
 * callbacks later call methods on those instances. An item added through a form, a file encryption
 * or a completed import all lead back to the browser, which reloads its items and re-navigates its
 * current folder. Switching or creating a vault instead forces a full page reload, and a
 * RefreshHelper event re-renders the page on request.
 */
using System;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.Static;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.ExpandDivs;
using Renbelia.Allatec.Vault.Shared.Services;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.MainView
{
    public class Vault : ComponentBase, IDisposable
    {
        [Inject]
        IDialogService dialog { get; set; }
        [Inject]
        ISnackbar sb { get; set; }
        [Inject]
        IFolderPicker fp { get; set; }
        [Inject]
        RefreshHelper rh { get; set; }
        [Inject]
        AppData ad { get; set; }
        
        /// <summary>
        /// Set by the reference capture when VaultBrowser renders. It stays null before the first
        /// render, which is why ResetItems checks it.
        /// </summary>
        VaultBrowser browser;
        [Inject]
        NavigationManager NavigationManager { get; set; }
        
        /// <summary>
        /// Each of these is assigned by a reference capture in BuildRenderTree and is used only
        /// from click handlers, which run after the render that fills them in.
        /// </summary>
        CreateNewVaultExpandDiv create_new_vault_div;
        AddCryptoAddress_ExpandDiv add_crypto_address_expand_div;
        AddNote_ExpandDiv add_note_expand_div;
        AddContact_ExpandDiv add_contact_expand_div;
        AddForm_ExpandDiv add_form_expand_div;
        AddLogin_ExpandDiv add_login_expand_div;
        AddQuestionnaire_ExpandDiv add_questionnaire_expand_div;
        
        [Parameter]
        public VaultProfile Profile { get; set; }

        /// <summary>
        /// Captured from the FileManager rendered first. FileAdd sets its OnFileAdd callback and
        /// then calls Encrypt on it.
        /// </summary>
        FileManager file_manager;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FileManager>(0);
            builder.AddComponentReferenceCapture(1, r => file_manager = (FileManager)r);
            builder.CloseComponent();

            builder.OpenComponent<InfoHelper>(2);
            builder.AddAttribute(3, "SaveTag", "vault");
            builder.AddAttribute(4, "Header", "Vault");
            // Sequence numbers inside a RenderFragment lambda start again at 0 because each
            // fragment writes its own frames.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(info =>
            {
                info.OpenComponent<MudText>(0);
                info.AddAttribute(1, "Typo", Typo.h6);
                info.AddAttribute(2, "Style", "padding-bottom: 10px;");
                info.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Your Personal Encrypted Vault")));
                info.CloseComponent();
                info.OpenComponent<MudText>(4);
                info.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0,
                    "\r\n        Vault offers a space to encrypt and store crypto private keys, notes, contacts, questionnaires, and more.<br>\r\n        <br>\r\n        When you store a vault item, you may choose to encrypt it using different types of keys and recovery options. All methods use AES symmetric encryption while stored in an unlocked vault. Using asymmetric (RSA) encryption, you can add vault items to a vault while the vault is still locked, ensuring your encrypted vault items are still guarded by an extra layer of vault-level encryption.\r\n    ")));
                info.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(6);
            builder.AddAttribute(7, "Row", true);
            builder.AddAttribute(8, "AlignItems", AlignItems.Center);
            builder.AddAttribute(9, "Style", "margin-bottom: 10px;");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<VaultSelectionComboBox>(0);
                stack.AddAttribute(1, "OnValueChanged", EventCallback.Factory.Create<VaultProfile>(this, ChangeVault));
                stack.AddAttribute(2, "ShowLockOption", true);
                stack.CloseComponent();
                stack.OpenComponent<MudButton>(3);
                stack.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => create_new_vault_div.Toggle()));
                stack.AddAttribute(5, "Color", Color.Success);
                stack.AddAttribute(6, "StartIcon", Icons.Material.Outlined.Add);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "New Vault")));
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<CreateNewVaultExpandDiv>(11);
            // The created profile is ignored. Reloading /mainview/vault with forceLoad true
            // rebuilds the page from scratch, so the component initializes again and, when no
            // Profile is supplied, falls back to ad.State.Vaults.Active.
            builder.AddAttribute(12, "OnCreate", EventCallback.Factory.Create<VaultProfile>(this, v => { NavigationManager.NavigateTo("/mainview/vault", true); }));
            builder.AddComponentReferenceCapture(13, r => create_new_vault_div = (CreateNewVaultExpandDiv)r);
            builder.CloseComponent();

            builder.OpenComponent<MudCardActions>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudTooltip>(0);
                actions.AddAttribute(1, "Text", "Add a new vault item.");
                actions.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudMenu>(0);
                    // While the soft lock is set, both the menu and its activator button are
                    // disabled, so none of the add actions can be reached.
                    tooltip.AddAttribute(1, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                    tooltip.AddAttribute(2, "ActivatorContent", (RenderFragment)(activator =>
                    {
                        activator.OpenComponent<MudButton>(0);
                        activator.AddAttribute(1, "StartIcon", Icons.Material.Filled.Add);
                        activator.AddAttribute(2, "Color", Color.Primary);
                        activator.AddAttribute(3, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                        activator.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Add Item to Vault")));
                        activator.CloseComponent();
                    }));
                    tooltip.AddAttribute(3, "ChildContent", (RenderFragment)(menu =>
                    {
                        // Items are spaced ten sequence numbers apart because AddMenuItem uses
                        // sequence, sequence+1 and sequence+2 for each one.
                        AddMenuItem(menu, 0, "Private Keys", () => add_crypto_address_expand_div.Open());
                        AddMenuItem(menu, 10, "Note", () => add_note_expand_div.Open());
                        AddMenuItem(menu, 20, "Contact", () => add_contact_expand_div.Open());
                        AddMenuItem(menu, 30, "Form", () => add_form_expand_div.Open());
                        AddMenuItem(menu, 40, "Login", () => add_login_expand_div.Open());
                        AddMenuItem(menu, 50, "Questionnaire", () => add_questionnaire_expand_div.Open());
                        AddMenuItem(menu, 60, "File", FileAdd);
                        AddMenuItem(menu, 70, "Import", Import);
                    }));
                    tooltip.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<VaultCleanup>(16);
            // Cleanup is given the active vault from AppData, while VaultBrowser below receives
            // Profile, which can differ when a Profile parameter was supplied.
            builder.AddAttribute(17, "Vault", ad.State.Vaults.Active);
            builder.CloseComponent();

            // Sequences 20 through 72 go to the six forms, three apiece, which keeps them clear of
            // 16–17 and of the browser at 80.
            AddItemExpandDiv<AddCryptoAddress_ExpandDiv>(builder, 20, d => add_crypto_address_expand_div = d);
            AddItemExpandDiv<AddNote_ExpandDiv>(builder, 30, d => add_note_expand_div = d);
            AddItemExpandDiv<AddContact_ExpandDiv>(builder, 40, d => add_contact_expand_div = d);
            AddItemExpandDiv<AddForm_ExpandDiv>(builder, 50, d => add_form_expand_div = d);
            AddItemExpandDiv<AddLogin_ExpandDiv>(builder, 60, d => add_login_expand_div = d);
            AddItemExpandDiv<AddQuestionnaire_ExpandDiv>(builder, 70, d => add_questionnaire_expand_div = d);

            builder.OpenComponent<VaultBrowser>(80);
            builder.AddAttribute(81, "Vault", Profile);
            builder.AddComponentReferenceCapture(82, r => browser = (VaultBrowser)r);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a MudMenuItem whose click runs onClick through an EventCallback bound to this
        /// component, so the page re-renders after the task finishes.
        /// </summary>
        private void AddMenuItem(RenderTreeBuilder menu, int sequence, string text, Func<Task> onClick)
        {
            menu.OpenComponent<MudMenuItem>(sequence);
            menu.AddAttribute(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            menu.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            menu.CloseComponent();
        }

        /// <summary>
        /// Renders one add-item form of type TDiv and wires its OnItemAdd event to ResetItems, so a
        /// saved item reloads the browser. It then hands the rendered instance to capture, which
        /// stores it in the matching field.
        /// </summary>
        private void AddItemExpandDiv<TDiv>(RenderTreeBuilder builder, int sequence, Action<TDiv> capture) where TDiv : IComponent
        {
            builder.OpenComponent<TDiv>(sequence);
            builder.AddAttribute(sequence + 1, "OnItemAdd", EventCallback.Factory.Create(this, ResetItems));
            builder.AddComponentReferenceCapture(sequence + 2, r => capture((TDiv)r));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // A Profile supplied by the caller is kept; only a null one falls back to the active
            // vault.
            if (Profile == null)
            {
                Profile = ad.State.Vaults.Active;
            }
            // This subscription needs the matching unsubscribe in Dispose. Without it,
            // RefreshHelper keeps a reference to this component and calls StateHasChanged after
            // the component is gone.
            rh.RefreshRequested += StateHasChanged;
            base.OnInitialized();
        }

        public void Dispose()
        {
            rh.RefreshRequested -= StateHasChanged;
        }

        /// <summary>
        /// The selected profile v is not used. The forced reload re-runs initialization, so the
        /// page picks up its vault afresh.
        /// </summary>
        private async Task ChangeVault(VaultProfile v)
        {
            NavigationManager.NavigateTo("/mainview/vault", true);
        }

        private async Task FileAdd()
        {
            // The callback clears itself after its first call, so it runs once per FileAdd.
            // Setting it before Encrypt means it is in place whenever FileManager raises it.
            file_manager.OnFileAdd = () =>
            {
                // InvokeAsync runs the browser refresh on the renderer's dispatcher. It is not
                // awaited, so the callback returns before the refresh completes. The browser
                // re-navigates its current folder, reloads items, then refreshes its container.
                InvokeAsync(async () =>
                {
                    await browser.NavigateTo(browser.Folder);
                    await browser.ResetItems();
                    browser.RefreshContainer();
                });
                file_manager.OnFileAdd = null;
            };
            
            await file_manager.Encrypt();
        }

        /// <summary>
        /// Does nothing before the VaultBrowser reference is captured. Otherwise it reloads the
        /// items and then re-navigates to the current folder, the reverse of the order used on the
        /// file-add path.
        /// </summary>
        private async Task ResetItems()
        {
            if (browser != null)
            {
                await browser.ResetItems();
                await browser.NavigateTo(browser.Folder);
            }
        }

        private async Task Import()
        {
            // Awaits the dialog's result. A cancelled dialog leaves the browser untouched, while
            // any other close reloads it.
            var dialog = await this.dialog.Show<Import_Dialog>("Import").Result;

            if (!dialog.Canceled)
            {
                await ResetItems();
            }
        }
    }
}
