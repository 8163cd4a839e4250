/*
 * Provides an expandable panel with a form for creating a new vault: a name, a password, and two
 * checkboxes for passing an OS key provider and storing the password on the key chain. Open, Close
 * and Toggle drive the ExpandDiv and move the inner carousel between an empty first slide and the
 * form slide, so the form shows only while expanded. Submission goes through the captured
 * PasswordEdit, whose OnSubmit calls ConfirmNewProfile with the password. That method checks the
 * name, adds the profile to the shared AppData state as the active vault, optionally links a
 * key-chain entry, saves all state and then raises OnCreate.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Concurrent;
using System.Numerics;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Renbelia.Allatec.Vault.Shared.ExpandDivs
{
    public class CreateNewVaultExpandDiv : ComponentBase
    {
        /// <summary>
        /// Raised after the new profile has been added, made active and saved, carrying that
        /// profile; not raised when the name is empty.
        /// </summary>
        [Parameter]
        public EventCallback<VaultProfile> OnCreate { get; set; }


        #region Injected

        /// <summary>
        /// Handed to AddNewProfile only while the OS-unlock checkbox is ticked; otherwise null is
        /// passed in its place.
        /// </summary>
        [Inject] private IOsKeyProvider os_key_provider { get; set; }
        [Inject] private NavigationManager navigation { get; set; }
        [Inject] private ISnackbar snack_bar { get; set; }
        /// <summary>
        /// Shared application state; the new vault and any key-chain entry are written into it and
        /// saved through it.
        /// </summary>
        [Inject] private AppData app_data { get; set; }

        #endregion



        /// <summary>
        /// Both flags start true, so by default the vault gets the OS key provider and the password
        /// goes on the key chain; each checkbox change rebinds them.
        /// </summary>
        private bool enable_windows_hello = true;
        private bool save_on_keychain = true;

        /// <summary>
        /// Reads div.IsExpanded after the toggle completes, so the carousel follows the panel's new
        /// state: slide 1 (the form) when open, slide 0 (empty) when closed.
        /// </summary>
        public async Task Toggle()
        {
            await div.Toggle();

            if (div.IsExpanded)
                carousel.MoveTo(1);
            else
                carousel.MoveTo(0);
        }
        /// <summary>
        /// Unlike Toggle, Open and Close set the slide directly without checking IsExpanded. Both
        /// need div and carousel to have been captured by a first render; before that they are
        /// null.
        /// </summary>
        public async Task Open()
        {
            await div.Open();
            carousel.MoveTo(1);
        }
        public async Task Close()
        {
            await div.Close();
            carousel.MoveTo(0);
        }



        /// <summary>
        /// Captured from the rendered PasswordEdit. Both the Enter key in the name field and the
        /// Create button submit through it, and the password reaches this component only through
        /// its OnSubmit callback.
        /// </summary>
        private PasswordEdit password_edit;

        /// <summary>
        /// Bound two-way to the name field; it is null until the user types, and ConfirmNewProfile
        /// treats null the same as empty.
        /// </summary>
        private string new_profile_name;

        /// <summary>
        /// Both references are filled by the reference captures at the end of BuildRenderTree.
        /// </summary>
        private ExpandDiv div;
        private MudCarousel<object> carousel;


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandDiv>(0);
            builder.AddAttribute(1, "OpenHeight", "500px");
            builder.AddAttribute(2, "AnimationTime", "0.5s");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(div_builder =>
            {
                div_builder.OpenComponent<MudCarousel<object>>(4);
                div_builder.AddAttribute(5, "Style", "width: 100%; height: 100%;");
                // Arrows, bullets and auto cycling are off, so the slide changes only through
                // MoveTo in Open, Close and Toggle.
                div_builder.AddAttribute(6, "ShowArrows", false);
                div_builder.AddAttribute(7, "ShowBullets", false);
                div_builder.AddAttribute(8, "AutoCycle", false);
                div_builder.AddAttribute(9, "ChildContent", (RenderFragment)(carousel_builder =>
                {
                    // The first item has no content. Slide 0 is where Close and a collapsing
                    // Toggle move, so no part of the form stays visible.
                    carousel_builder.OpenComponent<MudCarouselItem>(10);
                    carousel_builder.CloseComponent();
                    carousel_builder.AddMarkupContent(11, "\r\n        ");
                    carousel_builder.OpenComponent<MudCarouselItem>(12);
                    carousel_builder.AddAttribute(13, "ChildContent", (RenderFragment)(item_builder =>
                    {
                        item_builder.OpenComponent<MudCard>(14);
                        item_builder.AddAttribute(15, "ChildContent", (RenderFragment)(card_builder =>
                        {
                            card_builder.OpenComponent<MudCardHeader>(16);
                            card_builder.AddAttribute(17, "CardHeaderAvatar", (RenderFragment)(avatar_builder =>
                            {
                                avatar_builder.OpenComponent<MudIconButton>(18);
                                avatar_builder.AddAttribute(19, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>");
                                avatar_builder.AddAttribute(20, "Style", "display: inline-block;");
                                // The back-arrow icon and the Cancel button both call Close, which
                                // collapses the panel and returns to slide 0 without clearing the
                                // typed name.
                                avatar_builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
                                avatar_builder.CloseComponent();
                            }));
                            card_builder.AddAttribute(22, "CardHeaderContent", (RenderFragment)(header_builder =>
                            {
                                header_builder.OpenComponent<MudText>(23);
                                header_builder.AddAttribute(24, "Typo", Typo.h4);
                                header_builder.AddAttribute(25, "Style", "display: inline-block;");
                                header_builder.AddAttribute(26, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(27, "Create new Vault")));
                                header_builder.CloseComponent();
                            }));
                            card_builder.CloseComponent();
                            card_builder.AddMarkupContent(28, "\r\n                ");
                            card_builder.OpenComponent<MudCardContent>(29);
                            card_builder.AddAttribute(30, "ChildContent", (RenderFragment)(content_builder =>
                            {
                                content_builder.OpenComponent<MudTextField<string>>(31);
                                // The field itself limits names to 25 characters;
                                // ConfirmNewProfile checks only for null or empty.
                                content_builder.AddAttribute(32, "MaxLength", 25);
                                content_builder.AddAttribute(33, "Label", "Vault Name");
                                content_builder.AddAttribute(34, "HelperText", "Required");
                                // Key-down events go to EventHelper.InvokeIfEnter with an action
                                // that submits through password_edit, so the name field can start
                                // the same submission as the Create button. The action is an async
                                // lambda wrapped as Action, so the handler does not await the
                                // submit task.
                                content_builder.AddAttribute(35, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this,
                                    new Func<KeyboardEventArgs, Task>(e => EventHelper.InvokeIfEnter(e, new Action(async () => await password_edit.TrySubmit())))));
                                content_builder.AddAttribute(36, "Text", new_profile_name);
                                content_builder.AddAttribute(37, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => new_profile_name = value)));
                                content_builder.CloseComponent();
                                content_builder.AddMarkupContent(38, "\r\n                    ");
                                content_builder.OpenComponent<PasswordEdit>(39);
                                // Submitting the password editor is the only path into
                                // ConfirmNewProfile; the entered password arrives as its string
                                // argument.
                                content_builder.AddAttribute(40, "OnSubmit", EventCallback.Factory.Create<string>(this, new Func<string, Task>(ConfirmNewProfile)));
                                // An empty password is allowed through to ConfirmNewProfile, which
                                // then skips the key-chain entry.
                                content_builder.AddAttribute(41, "AllowEmpty", true);
                                content_builder.AddComponentReferenceCapture(42, value => password_edit = (PasswordEdit)value);
                                content_builder.CloseComponent();
                            }));
                            card_builder.CloseComponent();
                            card_builder.AddMarkupContent(43, "\r\n                ");
                            card_builder.OpenComponent<MudCardActions>(44);
                            card_builder.AddAttribute(45, "ChildContent", (RenderFragment)(actions_builder =>
                            {
                                actions_builder.OpenComponent<MudButton>(46);
                                actions_builder.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
                                actions_builder.AddAttribute(48, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(49, "Cancel")));
                                actions_builder.CloseComponent();
                                actions_builder.AddMarkupContent(50, "\r\n                    ");
                                actions_builder.OpenComponent<MudSpacer>(51);
                                actions_builder.CloseComponent();
                                actions_builder.AddMarkupContent(52, "\r\n                    ");
                                actions_builder.OpenComponent<MudCheckBox<bool>>(53);
                                actions_builder.AddAttribute(54, "Style", "margin-right: 10px;");
                                actions_builder.AddAttribute(55, "Value", save_on_keychain);
                                actions_builder.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => save_on_keychain = value)));
                                actions_builder.AddAttribute(57, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(58, "Save on Keychain")));
                                actions_builder.CloseComponent();
                                actions_builder.AddMarkupContent(59, "\r\n                    ");
                                actions_builder.OpenComponent<MudCheckBox<bool>>(60);
                                actions_builder.AddAttribute(61, "Style", "margin-right: 10px;");
                                actions_builder.AddAttribute(62, "Value", enable_windows_hello);
                                actions_builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => enable_windows_hello = value)));
                                actions_builder.AddAttribute(64, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(65, "Enable Windows Hello")));
                                actions_builder.CloseComponent();
                                actions_builder.AddMarkupContent(66, "\r\n                    ");
                                actions_builder.OpenComponent<MudButton>(67);
                                actions_builder.AddAttribute(68, "Color", Color.Primary);
                                actions_builder.AddAttribute(69, "Variant", Variant.Filled);
                                // Create does not call ConfirmNewProfile itself; it asks the
                                // password editor to submit, and the editor in turn raises
                                // OnSubmit.
                                actions_builder.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(password_edit.TrySubmit)));
                                actions_builder.AddAttribute(71, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(72, "Create")));
                                actions_builder.CloseComponent();
                            }));
                            card_builder.CloseComponent();
                        }));
                        item_builder.CloseComponent();
                    }));
                    carousel_builder.CloseComponent();
                }));
                // Reference captures are set only once their components have been rendered, and
                // that holds for div, carousel and password_edit alike.
                div_builder.AddComponentReferenceCapture(73, value => carousel = (MudCarousel<object>)value);
                div_builder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(74, value => div = (ExpandDiv)value);
            builder.CloseComponent();
        }


        private async Task ConfirmNewProfile(string password)
        {
            // Rejects null or empty names before any state changes. A name made only of spaces
            // passes this check.
            if (string.IsNullOrEmpty(new_profile_name))
            {
                snack_bar.Add("Given name cannot be empty.", Severity.Error);
                return;
            }
           
            // The chained assignment makes the new profile the active vault and also keeps it in
            // new_profile for the OnCreate call.
            VaultProfile new_profile = app_data.State.Vaults.Active = await app_data.State.Vaults.AddNewProfile(new_profile_name, password, (enable_windows_hello ? os_key_provider : null));

            // The key-chain entry is made only when its checkbox is ticked and the password is
            // non-empty. For example, a ticked box with an empty password still creates the vault,
            // but no entry.
            if (save_on_keychain && !string.IsNullOrEmpty(password))
            {
                // The entry stores the vault's password under the name "Vault Unlock" and is tied
                // to the active vault. Its Id is then kept on the vault info as the keychain
                // unlock link.
                VaultItemDescription item_desc = app_data.State.KeyChain.AddKey(new NewKeyChainUnlockArgs
                {
                    Name = "Vault Unlock",
                    Password = password
                }, app_data.State.Vaults.Active);
               app_data.State.Vaults.Active.Info.KeychainUnlockId = item_desc.Id;
            }

            // Saving happens after the optional keychain link, so one save covers the vault and
            // the key chain.
            app_data.State.SaveAll();
            // The parent is notified only after SaveAll has run, so it receives a profile whose
            // state, including any key-chain link, has already been saved.
            await OnCreate.InvokeAsync(new_profile);
        }
    }
}
