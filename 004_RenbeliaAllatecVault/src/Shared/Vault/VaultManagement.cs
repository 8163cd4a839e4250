/*
 * Renders a card for the active vault that shows one of two views. When the vault is locked, it
 * offers unlocking by password, by a password kept in the keychain, or by an OS-held key. When it
 * is loaded, it lets the user set, change or remove the vault password and switch the other unlock
 * methods on or off. Each long handler sets disable_busy so the card shows a spinner, runs the
 * heavy vault call through Task.Run, saves with app_data.State.SaveAll and re-renders. The vault
 * and its keychain entry are linked only through Info.KeychainUnlockId, which every password
 * change clears before anything else. Setters bound to switches cannot await, so they queue their
 * work on the dispatcher and report failures through the snackbar.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Services;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public class VaultManagement : ComponentBase, IDisposable
    {
        /// <summary>
        /// Injected services are set by the framework before OnInitialized runs, so they are not
        /// null in any method here.
        /// </summary>
        [Inject] private NavigationManager nav { get; set; }
        [Inject] private IDialogService dialog { get; set; }
        [Inject] private RefreshHelper rh { get; set; }
        [Inject] private ISnackbar snack_bar { get; set; }
        /// <summary>
        /// Supplies and removes the per-vault secret behind the os_key login method.
        /// ToggleWindowsHello passes true as the second argument and UnlockWithWindowsHello passes
        /// false.
        /// </summary>
        [Inject] private IOsKeyProvider windows_hello { get; set; }
        [Inject] private AppData app_data { get; set; }
        /// <summary>
        /// Set by the component reference capture in the locked view. The Unlock button uses it to
        /// submit the same form that the Enter key submits.
        /// </summary>
        private PasswordEntry? unlock_vault_password_entry;
        /// <summary>
        /// Bound to the two new-password fields. ResetPassword accepts them only when both are
        /// equal, not empty, and at least MIN_PASSWORD_LENGTH long. Both are cleared after a
        /// successful change or removal.
        /// </summary>
        private string new_password_1;
        private string new_password_2;
        private const int MIN_PASSWORD_LENGTH = 12;
        /// <summary>
        /// While true, the card renders only a spinner. It is set before each slow vault operation
        /// and reset when that operation ends or fails.
        /// </summary>
        private bool disable_busy {get;set;}
        /// <summary>
        /// Drives the warning overlay that shows display_password. CloseOverlay hides the overlay
        /// and clears the password together.
        /// </summary>
        private bool warning_overlay_visible;
        private string display_password;
        /// <summary>
        /// False while an OS key is being added or removed. During that time both alternative
        /// unlock buttons are disabled, so an unlock cannot run while the login methods are
        /// changing.
        /// </summary>
        bool windows_hello_toggle_enabled = true;

        /// <summary>
        /// The render tree is built by hand. Each sequence number is a fixed literal tied to its
        /// line, and the diff uses it to match frames between renders. Numbers can skip values, but
        /// a number must not be moved to a different element or computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
            {
                // The early return skips the header and all inputs. As a result, the Disabled
                // attributes further down are rendered only while disable_busy is false.
                if (disable_busy)
                {
                    card.OpenElement(2, "div");
                    card.AddAttribute(3, "style", "width: 100%; height: 400px; display: flex; justify-content:center; align-items: center;");
                    card.OpenComponent<MudProgressCircular>(4);
                    card.AddAttribute(5, "Indeterminate", true);
                    card.AddAttribute(6, "Color", Color.Info);
                    card.AddAttribute(7, "Size", Size.Large);
                    card.CloseComponent();
                    card.CloseElement();
                    return;
                }

                card.OpenComponent<MudCardHeader>(8);
                card.AddAttribute(9, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(10);
                    header.AddAttribute(11, "Typo", Typo.h5);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Vault Management")));
                    header.CloseComponent();
                }));
                card.AddAttribute(14, "CardHeaderAvatar", (RenderFragment)(avatar =>
                {
                    // The warning avatar appears only while the vault has no password of its own,
                    // which the tooltip describes as unencrypted files.
                    if (app_data.State.Vaults.Active.IsUsingDefaultPassword)
                    {
                        avatar.OpenComponent<MudTooltip>(15);
                        avatar.AddAttribute(16, "Text", "No password set, files are not encrypted.");
                        avatar.AddAttribute(17, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIcon>(18);
                            tooltip.AddAttribute(19, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                            tooltip.AddAttribute(20, "Color", Color.Warning);
                            tooltip.AddAttribute(21, "Size", Size.Large);
                            tooltip.CloseComponent();
                        }));
                        avatar.CloseComponent();
                    }
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(23);
                card.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<VaultSelectionComboBox>(25);
                    // Picking another vault in the combo box changes app_data.State.Vaults.Active.
                    // The callback re-renders the card so the IsLoaded branches below are
                    // evaluated against the new vault.
                    content.AddAttribute(26, "OnValueChanged", EventCallback.Factory.Create<VaultProfile>(this, v => InvokeAsync(StateHasChanged)));
                    content.AddAttribute(27, "ShowLockOption", true);
                    content.CloseComponent();

                    // The IsLoaded check is made three times, for the password fields, the
                    // password buttons and the other unlock methods. Each section can then be read
                    // alone, but all three sections must stay keyed to the same condition.
                    if (app_data.State.Vaults.Active.IsLoaded)
                    {
                        content.OpenComponent<MudText>(28);
                        content.AddAttribute(29, "Typo", Typo.h6);
                        content.AddAttribute(30, "Style", "margin-top: 25px;");
                        content.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, "Vault Password")));
                        content.CloseComponent();

                        content.OpenComponent<TextEntryPlus<string>>(34);
                        content.AddAttribute(35, "Disabled", disable_busy);
                        content.AddAttribute(36, "Label", "Enter New Password");
                        // Pressing Enter in either field runs ResetPassword, the same handler the
                        // Update Password button uses.
                        content.AddAttribute(37, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => EventHelper.InvokeIfEnter(e, () => InvokeAsync(ResetPassword))));
                        content.AddAttribute(38, "Text", new_password_1);
                        // The field value is only stored here. Validation happens in
                        // ResetPassword. Because the callback has this component as its receiver,
                        // the component re-renders afterwards, which updates the Save on Keychain
                        // checkbox.
                        content.AddAttribute(39, "TextChanged", EventCallback.Factory.Create<string>(this, value => { new_password_1 = value; }));
                        content.CloseComponent();

                        content.OpenComponent<TextEntryPlus<string>>(41);
                        content.AddAttribute(42, "Disabled", disable_busy);
                        content.AddAttribute(43, "Label", "Re-enter New Password");
                        content.AddAttribute(44, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => EventHelper.InvokeIfEnter(e, () => InvokeAsync(ResetPassword))));
                        content.AddAttribute(45, "Text", new_password_2);
                        content.AddAttribute(46, "TextChanged", EventCallback.Factory.Create<string>(this, value => { new_password_2 = value; }));
                        content.CloseComponent();

                        content.OpenComponent<MudButton>(48);
                        content.AddAttribute(49, "Color", Color.Primary);
                        // Fills both fields with the same random value, which passes the match and
                        // length checks in ResetPassword.
                        content.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GeneratePassword));
                        content.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, "Generate Password")));
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenComponent<PasswordEntry>(53);
                        content.AddAttribute(54, "Disabled", disable_busy);
                        // Called only after PasswordEntry has accepted the input. UnlockVault
                        // still checks the password against the vault before loading anything.
                        content.AddAttribute(55, "OnValidPasswordSubmit", EventCallback.Factory.Create<string>(this, async p => await UnlockVault(LoginMethodsState.LoginMethodType.password, p)));
                        content.AddComponentReferenceCapture(56, value => unlock_vault_password_entry = (PasswordEntry)value);
                        content.CloseComponent();

                        content.OpenComponent<MudText>(58);
                        content.AddAttribute(59, "Typo", Typo.button);
                        content.AddAttribute(60, "ChildContent", (RenderFragment)(text => text.AddContent(61, "Some settings are not enabled while the vault is locked.")));
                        content.CloseComponent();
                        content.AddMarkupContent(62, "<div style=\"display: block;\"></div>");

                        content.OpenComponent<MudButton>(63);
                        content.AddAttribute(64, "Disabled", disable_busy);
                        content.AddAttribute(65, "Color", Color.Primary);
                        // The captured reference exists once the locked view has rendered, and
                        // this button is rendered in that same view.
                        content.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await unlock_vault_password_entry.TrySubmit()));
                        content.AddAttribute(67, "ChildContent", (RenderFragment)(text => text.AddContent(68, "Unlock")));
                        content.CloseComponent();

                        // Shown only when the vault is linked to a keychain entry. The entry can
                        // still be missing from the keychain, and in that case GetKey runs inside
                        // UnlockWithKeychain.
                        if (app_data.State.Vaults.Active.Info.KeychainUnlockId != null)
                        {
                            content.OpenComponent<MudButton>(69);
                            content.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UnlockWithKeychain));
                            // Both alternative unlock buttons are disabled while
                            // ToggleWindowsHello is running or the card is busy.
                            content.AddAttribute(71, "Disabled", !windows_hello_toggle_enabled || disable_busy);
                            content.AddAttribute(72, "Color", Color.Primary);
                            content.AddAttribute(73, "ChildContent", (RenderFragment)(text => text.AddContent(74, "Unlock With Keychain")));
                            content.CloseComponent();
                        }
                        // Shown only when the vault has an os_key login method, which
                        // ToggleWindowsHello adds or removes.
                        if (app_data.State.Vaults.Active.HasLoginMethod(LoginMethodsState.LoginMethodType.os_key))
                        {
                            content.OpenComponent<MudButton>(75);
                            content.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UnlockWithWindowsHello));
                            content.AddAttribute(77, "Disabled", !windows_hello_toggle_enabled || disable_busy);
                            content.AddAttribute(78, "Color", Color.Primary);
                            content.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, "Unlock With Windows Hello")));
                            content.CloseComponent();
                        }
                    }

                    if (app_data.State.Vaults.Active.IsLoaded)
                    {
                        // A vault with its own password gets Update and Remove buttons. A vault on
                        // the default password gets only Update, plus the choice to store the new
                        // password in the keychain.
                        if (!app_data.State.Vaults.Active.IsUsingDefaultPassword)
                        {
                            content.OpenComponent<MudButton>(81);
                            content.AddAttribute(82, "Disabled", disable_busy);
                            content.AddAttribute(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetPassword));
                            content.AddAttribute(84, "Color", Color.Primary);
                            content.AddAttribute(85, "ChildContent", (RenderFragment)(text => text.AddContent(86, "Update Password")));
                            content.CloseComponent();

                            content.OpenComponent<MudButton>(88);
                            content.AddAttribute(89, "Disabled", disable_busy);
                            content.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemovePassword));
                            content.AddAttribute(91, "Color", Color.Warning);
                            content.AddAttribute(92, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                            content.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, "Remove Password")));
                            content.CloseComponent();
                        }
                        else
                        {
                            content.OpenComponent<MudButton>(95);
                            content.AddAttribute(96, "Disabled", disable_busy);
                            content.AddAttribute(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetPassword));
                            content.AddAttribute(98, "Color", Color.Success);
                            content.AddAttribute(99, "ChildContent", (RenderFragment)(text => text.AddContent(100, "Update Password")));
                            content.CloseComponent();

                            content.OpenComponent<MudCheckBox<bool>>(102);
                            // Reads the derived save_on_keychain value, so the box appears
                            // unchecked while the first password field is empty, even though the
                            // stored choice is still true.
                            content.AddAttribute(103, "Value", save_on_keychain);
                            content.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { save_on_keychain = value; }));
                            content.AddAttribute(105, "ChildContent", (RenderFragment)(text => text.AddContent(106, "Save on Keychain")));
                            content.CloseComponent();
                        }
                    }

                    if (app_data.State.Vaults.Active.IsLoaded)
                    {
                        content.OpenComponent<MudText>(107);
                        content.AddAttribute(108, "Typo", Typo.h6);
                        content.AddAttribute(109, "Style", "margin-top: 15px;");
                        content.AddAttribute(110, "ChildContent", (RenderFragment)(text => text.AddContent(111, "Other Unlock Methods")));
                        content.CloseComponent();

                        content.OpenComponent<MudSwitch<bool>>(113);
                        content.AddAttribute(114, "Disabled", disable_busy);
                        content.AddAttribute(115, "Style", "margin-left: 10px;");
                        // The getter reflects whether an os_key login method exists. The setter
                        // starts an async add or remove and then returns at once.
                        content.AddAttribute(116, "Value", WindowsHelloToggle);
                        content.AddAttribute(117, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { WindowsHelloToggle = value; }));
                        content.AddAttribute(118, "ChildContent", (RenderFragment)(text => text.AddContent(119, "Enable Windows Hello")));
                        content.CloseComponent();

                        // The keychain switch appears only when the vault has a real password,
                        // because the add flow refuses to store the default password.
                        if (!app_data.State.Vaults.Active.IsUsingDefaultPassword)
                        {
                            content.OpenComponent<MudSwitch<bool>>(120);
                            content.AddAttribute(121, "Disabled", disable_busy);
                            content.AddAttribute(122, "Style", "margin-left: 10px;");
                            content.AddAttribute(123, "Value", VaultKeychainToggle);
                            // Any value from the switch makes the setter act on the current state,
                            // so every change flips the link between the vault and the keychain.
                            content.AddAttribute(124, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { VaultKeychainToggle = value; }));
                            content.AddAttribute(125, "ChildContent", (RenderFragment)(text => text.AddContent(126, "Enable Keychain Unlock")));
                            content.CloseComponent();
                        }
                    }
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // Rendered outside the main card, so it stays on top even while the card is showing
            // its spinner.
            builder.OpenComponent<MudOverlay>(128);
            builder.AddAttribute(129, "Visible", warning_overlay_visible);
            builder.AddAttribute(130, "DarkBackground", true);
            builder.AddAttribute(131, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudCard>(132);
                overlay.AddAttribute(133, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(134);
                    card.AddAttribute(135, "CardHeaderAvatar", (RenderFragment)(avatar =>
                    {
                        avatar.OpenComponent<MudIcon>(136);
                        avatar.AddAttribute(137, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                        avatar.AddAttribute(138, "Size", Size.Large);
                        avatar.AddAttribute(139, "Color", Color.Warning);
                        avatar.CloseComponent();
                    }));
                    card.AddAttribute(140, "CardHeaderContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudText>(141);
                        header.AddAttribute(142, "Typo", Typo.h4);
                        header.AddAttribute(143, "ChildContent", (RenderFragment)(text => text.AddContent(144, "Warning")));
                        header.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(146);
                    card.AddAttribute(147, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudText>(148);
                        content.AddAttribute(149, "ChildContent", (RenderFragment)(text => text.AddContent(150, "Your new password will not be shown again after this.")));
                        content.CloseComponent();

                        content.OpenComponent<MudTextField<string>>(152);
                        content.AddAttribute(153, "ReadOnly", true);
                        // ReadOnly field showing the password held in display_password. The text
                        // callback only mirrors what the field reports.
                        content.AddAttribute(154, "Text", display_password);
                        content.AddAttribute(155, "TextChanged", EventCallback.Factory.Create<string>(this, value => { display_password = value; }));
                        content.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardActions>(157);
                    card.AddAttribute(158, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudButton>(159);
                        actions.AddAttribute(160, "Color", Color.Primary);
                        // Closing the overlay also clears display_password, so the shown password
                        // is not kept in this component.
                        actions.AddAttribute(161, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseOverlay));
                        actions.AddAttribute(162, "ChildContent", (RenderFragment)(text => text.AddContent(163, "Close")));
                        actions.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Brings the os_key login method in line with value. If they already agree, it returns at
        /// once, so a repeated value from the switch does no work.
        /// </summary>
        private async Task ToggleWindowsHello(bool value)
        {
            var vault = app_data.State.Vaults.Active;
            if (value == vault.HasLoginMethod(LoginMethodsState.LoginMethodType.os_key)) return;
            if (value)
            {
                // The buttons are disabled and the component re-rendered before the provider call,
                // so the user sees the locked state while the call is pending.
                windows_hello_toggle_enabled = false;
                await  InvokeAsync(StateHasChanged);
                // A null secret means the provider gave no key. The vault is then left without the
                // method, but state is still saved and the buttons are re-enabled.
                var secret = await windows_hello.GetSecureEncryptionKey(vault.Id, true);
                if (secret != null)
                {
                    vault.AddLoginMethod(LoginMethodsState.LoginMethodType.os_key,secret);
                }
                app_data.State.SaveAll();
                windows_hello_toggle_enabled = true;
                await  InvokeAsync(StateHasChanged);
            }
            else
            {
                windows_hello_toggle_enabled = false;
                await  InvokeAsync(StateHasChanged);
                // The key is removed from the provider before the login method is removed from the
                // vault. If RemoveKey throws, the vault keeps the method and nothing is saved.
                await windows_hello.RemoveKey(vault.Id);
                vault.RemoveLoginMethod(LoginMethodsState.LoginMethodType.os_key);
                app_data.State.SaveAll();
                windows_hello_toggle_enabled = true;
                await  InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Holds the user's choice. The property below adds the condition that a new password has
        /// been typed.
        /// </summary>
        private bool save_on_keychain_backing = true;
        private bool save_on_keychain
        {
            get
            {
                // Example: the backing value is true and new_password_1 is empty, so this returns
                // false. After twelve characters are typed, it returns true. ResetPassword reads
                // it before clearing the fields.
                return save_on_keychain_backing && !string.IsNullOrEmpty(new_password_1);
            }
            set
            {
                save_on_keychain_backing = value;
            }
        }
        public bool WindowsHelloToggle
        {
            get
            {
                // The getter is read during every render, so it must stay a quick lookup on the
                // active vault.
                var vault = app_data.State.Vaults.Active;
                return vault.HasLoginMethod(LoginMethodsState.LoginMethodType.os_key);
            }
            set
            {
                // The setter cannot await, so the toggle is queued on the renderer's dispatcher.
                // The switch updates when ToggleWindowsHello re-renders, or with a message when it fails.
                InvokeAsync(async () =>
                {
                    try
                    {
                        await ToggleWindowsHello(value);
                    }
                    catch (Exception e)
                    {
                        // Resetting the flag here re-enables the unlock buttons when
                        // ToggleWindowsHello throws before its own reset.
                        windows_hello_toggle_enabled = true;
                        snack_bar.Add("Failed to change the Windows Hello unlock: " + e.Message, Severity.Error);
                        StateHasChanged();
                    }
                });
            }
        }
        
        public bool VaultKeychainToggle
        {
            get
            {
                // Both checks must hold. Example: if KeychainUnlockId is set but the keychain no
                // longer has that key, this returns false, and the setter takes the add path
                // again.
                return 
                    app_data.State.Vaults.Active.Info.KeychainUnlockId != null &&
                    app_data.State.KeyChain.HasKey(app_data.State.Vaults.Active.Info.KeychainUnlockId);
            }
            set
            {
                // The branch is chosen from the current state, not from value.
                if (VaultKeychainToggle)
                {
                    // Removal is synchronous. It deletes the stored password, unlinks the vault
                    // and saves, so the switch reads false on the next render.
                    app_data.State.KeyChain.RemoveKey(app_data.State.Vaults.Active.Info.KeychainUnlockId);
                    app_data.State.Vaults.Active.Info.KeychainUnlockId = null;
                    app_data.State.SaveAll();
                }
                else
                {
                    // The dialog flow runs on the dispatcher and is kept in add_keychain_task. An
                    // exception thrown inside it is shown as a message once the task fails.
                    add_keychain_task = InvokeAsync(async () =>
                    {
                        // This exception is not caught inside the lambda. It faults
                        // add_keychain_task and is reported by the continuation below.
                        if (app_data.State.Vaults.Active.IsUsingDefaultPassword)
                        {
                            throw new Exception(
                                "Cannot add default password to keychain.");
                        }

                        // Show returns a dialog reference. Awaiting its Result waits until the
                        // dialog closes.
                        var dialog_result = await dialog.Show<Shared.Dialog.Decrypt_Dialog>(
                            "Re-Enter Vault Password",
                            new DialogParameters()
                            {
                                {"CustomValidation", new Func<string,Task<string>>(async q =>
                                {
                                    // The dialog treats a null return as valid and any string as
                                    // the error to show. An empty input, or a password that does
                                    // not match the vault, is rejected before the dialog can
                                    // close.
                                    return string.IsNullOrEmpty(q) || !app_data.State.Vaults.Active.PasswordMatches(LoginMethodsState.LoginMethodType.password,q) ? 
                                        "Vault password is incorrect." 
                                        : null;
                                })},
                                {"Summary","To add a keychain unlock, you must re-enter the password you used for this vault to be stored in the keychain."}
                            }).Result;
                        
                        // Cancelling leaves the keychain and the vault link unchanged.
                        if (dialog_result.Canceled)
                        {
                            return;
                        }

                        // Data carries the password that passed the custom validation above.
                        var password = (string)dialog_result.Data;
                        // The new keychain entry stores the vault password under a fixed name and
                        // is tied to the active vault. The returned Id becomes the link that
                        // VaultKeychainToggle, UnlockWithKeychain and the password handlers check.
                        VaultItemDescription item = app_data.State.KeyChain.AddKey(new NewKeyChainUnlockArgs
                            {
                                Name = "Vault Unlock",
                                Password = password
                            }, 
                            app_data.State.Vaults.Active
                            );
                        app_data.State.Vaults.Active.Info.KeychainUnlockId = item.Id;
                        app_data.State.SaveAll();
                        // The lambda runs through InvokeAsync, so StateHasChanged is called on the
                        // renderer's dispatcher.
                        StateHasChanged();
                    });
                    // The continuation runs only when the add flow faults. It goes back through
                    // InvokeAsync because a ContinueWith callback is not bound to the renderer's
                    // dispatcher.
                    add_keychain_task.ContinueWith(t => InvokeAsync(() =>
                    {
                        // Task.Exception is an AggregateException. Its InnerException is the
                        // exception thrown inside the add flow, such as the default-password
                        // refusal.
                        snack_bar.Add("Failed to add the vault to the key chain: " + t.Exception!.InnerException!.Message, Severity.Error);
                        StateHasChanged();
                    }), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
        }

        protected override void OnInitialized()
        {
            // Lets other components force this panel to re-render through RefreshHelper, until
            // it is disposed.
            rh.RefreshRequested += StateHasChanged;
            base.OnInitialized();
        }

        public void Dispose()
        {
            // Removes the handler added in OnInitialized, so RefreshHelper no longer calls
            // StateHasChanged on a component that has been disposed.
            rh.RefreshRequested -= StateHasChanged;
        }
        

        /// <summary>
        /// Removes the vault's own password and any keychain entry holding it. The vault then
        /// returns to the default password, which the other sections treat as unencrypted.
        /// </summary>
        private async Task RemovePassword()
        {
            disable_busy = true;
            await InvokeAsync(StateHasChanged);
            // The vault call runs off the dispatcher so the spinner can render while it works.
            await Task.Run(() =>
            {
                app_data.State.Vaults.Active.RemovePassword(); 
            });
            // The link is read after the password is removed. A stored password no longer unlocks
            // the vault, so the entry is dropped. The HasKey check avoids removing an entry that
            // is already gone, and the link is cleared either way.
            var key_chain_id = app_data.State.Vaults.Active.Info.KeychainUnlockId;
            if (key_chain_id != null)
            {
                if (app_data.State.KeyChain.HasKey(key_chain_id))
                {
                    app_data.State.KeyChain.RemoveKey(key_chain_id);
                }
                app_data.State.Vaults.Active.Info.KeychainUnlockId = null;
            }
            
            // Saved only after both the vault and the keychain have changed, so the stored state
            // never links to a removed entry.
            app_data.State.SaveAll();
            disable_busy = false;
            await InvokeAsync(StateHasChanged);
            snack_bar.Add("Removed existing master password.", Severity.Success);
            new_password_1 = "";
            new_password_2 = "";
            StateHasChanged();
        }

        /// <summary>
        /// Checks run in this order: match, then empty, then length. Example: "abc" twice passes
        /// the match check and the empty check, then fails because 3 is less than 12. Two empty
        /// fields pass the match check and fail the empty check.
        /// </summary>
        private async Task ResetPassword()
        {
            if (new_password_1 != new_password_2)
            {
                snack_bar.Add("Passwords do not match.", Severity.Error);
                return;
            }

            if (string.IsNullOrEmpty(new_password_1))
            {
                snack_bar.Add("No new password given.", Severity.Error);
                return;
            }

            if (new_password_1.Length < MIN_PASSWORD_LENGTH)
            {
                snack_bar.Add($"Given password needs to be at least {MIN_PASSWORD_LENGTH} characters long.", Severity.Error);
                return;
            }
            disable_busy = true;
            await InvokeAsync(StateHasChanged);
            // SetPassword runs on a worker thread, so the card stays responsive while the vault is
            // processed with the new password.
            await Task.Run(() =>
            {
                app_data.State.Vaults.Active.SetPassword(new_password_1); 
            });
            // Any keychain entry still holds the old password, so it is removed and unlinked
            // before an entry for the new password is created.
            var key_chain_id = app_data.State.Vaults.Active.Info.KeychainUnlockId;
            if (key_chain_id != null)
            {
                if (app_data.State.KeyChain.HasKey(key_chain_id))
                {
                    app_data.State.KeyChain.RemoveKey(key_chain_id);
                }
                app_data.State.Vaults.Active.Info.KeychainUnlockId = null;
            }
            // Read while new_password_1 still holds the new password. The fields are cleared only
            // afterwards, because clearing them first would make this property return false.
            if (save_on_keychain)
            {
                // Creates the keychain entry for the new password and links the vault to its Id,
                // the same way the add flow in VaultKeychainToggle does.
                var port = app_data.State.KeyChain.AddKey(new NewKeyChainUnlockArgs
                    {
                        Name = "Vault Unlock",
                        Password = new_password_1
                    }, 
                    app_data.State.Vaults.Active
                    );
                var args = new KeyChainUnlock();
                args.KeyChainId = port.Id;
                args.PasswordEntry = new_password_1;
                app_data.State.Vaults.Active.Info.KeychainUnlockId = port.Id;
            }
            
            app_data.State.SaveAll();
            disable_busy = false;
            // The fields are cleared only on success. If a validation message is shown, the
            // entered text stays in place for editing.
            new_password_1 = "";
            new_password_2 = "";
            await InvokeAsync(StateHasChanged);
        }
        
        private void CloseOverlay()
        {
            display_password = null;
            warning_overlay_visible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Holds the most recent add-to-keychain flow started by VaultKeychainToggle. Each new add
        /// replaces it.
        /// </summary>
        private Task add_keychain_task;

        /// <summary>
        /// Gets the vault password from the keychain and unlocks with it. If the keychain profile
        /// is locked, the user must unlock it first.
        /// </summary>
        private async Task UnlockWithKeychain()
        {
            var re_lock = false;
            if (!app_data.State.KeyChain.Profile.IsLoaded)
            {
                // Records that this method unlocked the keychain, so it can lock it again and
                // leave the keychain as it was found.
                re_lock = true;
                var dialog_result = await dialog.Show<KeychainUnlock_Dialog>("Unlock Keychain").Result;
                if (dialog_result.Canceled)
                {
                    // Re-renders after a cancelled dialog so the card reflects whatever changed
                    // while the dialog was open.
                    await InvokeAsync(StateHasChanged);
                    return;
                }
            }
            

            // The key is read before the keychain is unloaded. Reversing these two steps would
            // read from a locked profile.
            var key = app_data.State.KeyChain.GetKey(app_data.State.Vaults.Active.Info.KeychainUnlockId);
            if (re_lock)
            {
                app_data.State.KeyChain.Profile.Unload();
            }
            // The stored value is the vault password, so it is checked and loaded as a password
            // login, not as a keychain login type.
            await UnlockVault(LoginMethodsState.LoginMethodType.password,key);
        }
        
        /// <summary>
        /// Shared by every unlock path. The password is checked before the spinner appears, so a
        /// wrong password only shows a message and leaves the card as it was.
        /// </summary>
        private async Task UnlockVault(LoginMethodsState.LoginMethodType login ,string password)
        {
            if (!app_data.State.Vaults.Active.PasswordMatches(login, password))
            {
                snack_bar.Add("Failed to load vault, invalid login attempt.", Severity.Error);
                return;
            }

            disable_busy = true;
            await InvokeAsync(StateHasChanged);
            // LoadAllPrivate runs off the UI thread, so the spinner stays responsive during
            // decryption. A failure, such as a damaged vault file, ends the spinner with a message.
            try
            {
                await Task.Run(() =>
                {
                    // The login type and secret that passed PasswordMatches are reused, so the
                    // vault is decrypted with the same credential it was checked against.
                    app_data.State.Vaults.Active.LoadAllPrivate(login, password); 
                });
            }
            catch (Exception e)
            {
                disable_busy = false;
                snack_bar.Add("Failed to load vault: " + e.Message, Severity.Error);
                await InvokeAsync(StateHasChanged);
                return;
            }
            disable_busy = false;
            snack_bar.Add("Unlocked vault.", Severity.Success);
            await InvokeAsync(StateHasChanged);
        }
        
        /// <summary>
        /// Asks the OS key provider for this vault's secret and unlocks with it as an os_key login.
        /// </summary>
        private async Task UnlockWithWindowsHello()
        {
            var secret = await windows_hello.GetSecureEncryptionKey(app_data.State.Vaults.Active.Id, false);
            // A null secret means no key was returned, so nothing is changed and no message is
            // shown.
            if (secret == null) return;
            disable_busy = true;
            await UnlockVault(LoginMethodsState.LoginMethodType.os_key, secret);
            // UnlockVault returns early on a mismatch without clearing disable_busy. This reset
            // covers that path as well as the normal one.
            disable_busy = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Builds a 20-character password and puts it in both fields. The user can see it there
        /// before saving it with Update Password.
        /// </summary>
        private void GeneratePassword()
        {
            var sb = new System.Text.StringBuilder();
            // 72 characters: 10 digits, 26 lowercase letters, 26 uppercase letters and 10 symbols.
            var bank = "1234567890qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM!@#$%^&*()";
            for (int i = 0; i < 20; i++)
            {
                // GetInt32(72) returns an evenly distributed index from 0 to 71 from the
                // cryptographic generator. Twenty draws give about 20 × log2(72), which is roughly
                // 123 bits.
                sb.Append(bank[RandomNumberGenerator.GetInt32(bank.Length)]);
            }

            new_password_1 = sb.ToString();
            // Copying the value into the second field satisfies the match check in ResetPassword.
            // At 20 characters, it also exceeds the minimum length of 12.
            new_password_2 = new_password_1;
        }
    }
}
