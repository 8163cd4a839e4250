/*
 * A Blazor dialog, built in code rather than markup, collects the name, description, preview title
 * and optional password for a new vault item passed in through NewAccount, and then saves it.
 * BuildRenderTree draws the form, and each text field writes straight into a private field through
 * its TextChanged callback. KeychainMode switches between two layouts: the vault-item form has a
 * vault picker, two password boxes, a generator, a hint and a keychain checkbox, while the
 * keychain form has a keychain password box instead. Submit checks those fields, locks the form,
 * lets the parent veto through OnSave, converts NewAccount into a vault item with its unlocks,
 * stores it, persists all state and closes.
 */
using System.Security.Cryptography;
using System.Text;
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Renbelia.Allatec.Vault.Shared.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Dialog;

public class SaveAccount_Dialog : ComponentBase
{
    [Inject]
    AppData app_data { get; set; }
    [Inject] ISnackbar snack_bar { get; set; }
    /// <summary>
    /// Set by the component reference capture when the combo box renders; it stays null in keychain
    /// mode because the combo box is not rendered then.
    /// </summary>
    VaultSelectionComboBox? selected_vault;
    string? title_preview;
    string? name;
    string? description;
    string? additional_password_1;
    string? additional_password_2;
    string? hint;
    bool disabled;
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }
    [Parameter]
    public NewVaultItemArgs NewAccount { get; set; }
    string keychain_password = "";
    [Parameter] public EventCallback<VaultItemSaveEventArgs> OnSave { get; set; } 
    [Parameter] public bool KeychainMode { get; set; } = false;
    
    bool save_on_keychain_backing = true;
    /// <summary>
    /// True only when the box is ticked, a first password has been typed and the dialog is not in
    /// keychain mode. For example, if the box is ticked but the password is empty, this reads
    /// false, so Submit adds no keychain unlock.
    /// </summary>
    bool save_on_keychain
    {
        get => save_on_keychain_backing && !string.IsNullOrEmpty(additional_password_1) && !KeychainMode;
        set => save_on_keychain_backing = value;
    }

    /// <summary>
    /// The integer arguments are render-tree sequence numbers. Each must stay fixed for its call
    /// site so Blazor's diffing can match frames between renders, so any new call needs its own
    /// unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            // An empty div with a fixed width, used only to hold the dialog content at 600px wide.
            content.AddMarkupContent(2, "<div style=\"width:600px; max-width:600px;\"></div>");

            if (!KeychainMode)
            {
                content.OpenComponent<VaultSelectionComboBox>(3);
                content.AddAttribute(4, "SelectLocal", true);
                content.AddAttribute(5, "Disabled", disabled);
                content.AddAttribute(6, "Style", "margin-bottom: 5px;");
                // Capturing the reference lets Submit read the chosen vault from
                // selected_vault.Value.
                content.AddComponentReferenceCapture(7, component => selected_vault = (VaultSelectionComboBox)component);
                content.CloseComponent();
            }

            // title_preview starts as null, so if the user never edits this field, Submit falls
            // back to NewAccount.GetPreview().
            if (NewAccount.PreviewEnabled)
            {
                content.OpenComponent<VaultItemTitleSelect>(8);
                content.AddAttribute(9, "Label", "Address Preview in Vault");
                content.AddAttribute(10, "PublicId", NewAccount.GetPreview());
                content.AddAttribute(11, "Type", (VaultItemType?)NewAccount.SubCategory);
                content.AddAttribute(12, "Disabled", disabled);
                content.AddAttribute(13, "Value", title_preview);
                content.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => title_preview = value));
                content.CloseComponent();
                content.AddMarkupContent(15, "<div style=\"height: 5px;\"></div>");
            }

            content.OpenComponent<TextEntryPlus<string>>(16);
            content.AddAttribute(17, "EmojiAsAdornment", true);
            // The helper text matches Submit, which rejects an empty name only in keychain mode.
            content.AddAttribute(18, "HelperText", !KeychainMode ? "Optional" : "Required");
            content.AddAttribute(19, "Label", "Item Name");
            content.AddAttribute(20, "Disabled", disabled);
            content.AddAttribute(21, "Text", name);
            content.AddAttribute(22, "TextChanged", EventCallback.Factory.Create<string>(this, value => name = value));
            content.CloseComponent();

            if (!KeychainMode)
            {
                content.OpenComponent<TextEntryPlus<string>>(23);
                content.AddAttribute(24, "EmojiAsAdornment", true);
                content.AddAttribute(25, "HelperText", "Optional");
                content.AddAttribute(26, "Label", "Enter a Password (Recommended)");
                content.AddAttribute(27, "Disabled", disabled);
                content.AddAttribute(28, "Style", "margin-bottom: 5px;");
                content.AddAttribute(29, "Text", additional_password_1);
                content.AddAttribute(30, "TextChanged", EventCallback.Factory.Create<string>(this, value => additional_password_1 = value));
                content.CloseComponent();

                content.OpenComponent<TextEntryPlus<string>>(32);
                content.AddAttribute(33, "EmojiAsAdornment", true);
                content.AddAttribute(34, "HelperText", "Re-Enter");
                content.AddAttribute(35, "Label", "Confirm Password");
                content.AddAttribute(36, "Disabled", disabled);
                content.AddAttribute(37, "Style", "margin-bottom: 5px;");
                content.AddAttribute(38, "Text", additional_password_2);
                content.AddAttribute(39, "TextChanged", EventCallback.Factory.Create<string>(this, value => additional_password_2 = value));
                content.CloseComponent();

                content.OpenComponent<MudButton>(41);
                content.AddAttribute(42, "Color", Color.Primary);
                // GenerateRandomPassword fills both password fields, and the re-render that
                // follows the event callback shows the new text.
                content.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateRandomPassword));
                content.AddAttribute(44, "Disabled", disabled);
                content.AddAttribute(45, "Style", "margin-bottom: 5px;");
                content.AddAttribute(46, "ChildContent", (RenderFragment)(button => button.AddContent(47, "Generate Password")));
                content.CloseComponent();

                content.OpenComponent<TextEntryPlus<string>>(49);
                content.AddAttribute(50, "EmojiAsAdornment", true);
                content.AddAttribute(51, "HelperText", "Optional");
                content.AddAttribute(52, "Label", "Password Hint");
                content.AddAttribute(53, "Disabled", disabled);
                content.AddAttribute(54, "Style", "margin-bottom: 5px;");
                content.AddAttribute(55, "Text", hint);
                content.AddAttribute(56, "TextChanged", EventCallback.Factory.Create<string>(this, value => hint = value));
                content.CloseComponent();
            }
            else if (NewAccount is NewKeyChainKeyArgs)
            {
                content.OpenComponent<TextEntryPlus<string>>(57);
                content.AddAttribute(58, "EmojiAsAdornment", true);
                content.AddAttribute(59, "HelperText", "Required");
                content.AddAttribute(60, "Label", "Keychain Password");
                content.AddAttribute(61, "Disabled", disabled);
                content.AddAttribute(62, "Text", keychain_password);
                content.AddAttribute(63, "TextChanged", EventCallback.Factory.Create<string>(this, value => keychain_password = value));
                content.CloseComponent();
            }

            content.OpenComponent<TextEntryPlus<string>>(64);
            content.AddAttribute(65, "EmojiAsAdornment", true);
            content.AddAttribute(66, "HelperText", "Optional");
            content.AddAttribute(67, "Label", "Description");
            content.AddAttribute(68, "Lines", 3);
            content.AddAttribute(69, "Variant", Variant.Filled);
            content.AddAttribute(70, "Disabled", disabled);
            content.AddAttribute(71, "Text", description);
            content.AddAttribute(72, "TextChanged", EventCallback.Factory.Create<string>(this, value => description = value));
            content.CloseComponent();
        }));
        builder.AddAttribute(73, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(74);
            actions.AddAttribute(75, "Color", Color.Default);
            actions.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(77, "Disabled", disabled);
            actions.AddAttribute(78, "ChildContent", (RenderFragment)(button => button.AddContent(79, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudSpacer>(81);
            actions.CloseComponent();

            if (!KeychainMode)
            {
                actions.OpenComponent<MudTooltip>(82);
                actions.AddAttribute(83, "Text", "Click this checkbox to store the above password in Keychain.");
                actions.AddAttribute(84, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudCheckBox<bool>>(85);
                    // The checkbox stays disabled until a password is entered, and its shown value
                    // comes from save_on_keychain, which reads false in that state.
                    tooltip.AddAttribute(86, "Disabled", string.IsNullOrEmpty(additional_password_1));
                    tooltip.AddAttribute(87, "Value", save_on_keychain);
                    tooltip.AddAttribute(88, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => save_on_keychain = value));
                    tooltip.AddAttribute(89, "ChildContent", (RenderFragment)(checkbox => checkbox.AddContent(90, "Store Password in Keychain")));
                    tooltip.CloseComponent();
                }));
                actions.CloseComponent();
            }

            actions.OpenComponent<MudButton>(91);
            actions.AddAttribute(92, "Color", Color.Primary);
            actions.AddAttribute(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(94, "Variant", Variant.Filled);
            actions.AddAttribute(95, "Disabled", disabled);
            actions.AddAttribute(96, "ChildContent", (RenderFragment)(button => button.AddContent(97, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Failing here stops any render that would read NewAccount, such as its PreviewEnabled
        // check.
        if (NewAccount == null) throw new Exception("The NewAccount parameter needs to be set before showing this dialog.");
        name = NewAccount.Name;
    }

    protected void Cancel()
    {
        MudDialog.Cancel();
    }
    
    async Task Submit()
    {
        // In keychain mode the target is the keychain's own profile vault; otherwise it is the
        // vault chosen in the combo box.
        var vault = !KeychainMode ? selected_vault.Value : app_data.State.KeyChain.Profile;

        
        // If either box has text, both must match and be at least 12 characters. For example,
        // "abc" in both boxes matches but fails the length check, and the form stays editable.
        if (!string.IsNullOrEmpty(additional_password_1) || !string.IsNullOrEmpty(additional_password_2))
        {
            if (additional_password_1 != additional_password_2)
            {
                snack_bar.Add("These passwords do not match. Try again.", Severity.Error);
                return;
            }

            if (additional_password_1!.Length < 12)
            {
                snack_bar.Add("Secure passwords should be at least 12 characters long.", Severity.Error);
                return;
            }
            
        }
        else if (!string.IsNullOrEmpty(hint))
        {
            snack_bar.Add("Hints can only be used with a password.", Severity.Error);
            return;
            
        }
        else
        {
            
            // With no password given, empty strings become null, so the PasswordUnlock and Store
            // receive null rather than "".
            additional_password_1 = null;
            additional_password_2 = null;
            
        }

        // Keychain entries need both a name and the keychain password. These checks run before the
        // form is locked, so the user can correct the fields.
        if (KeychainMode)
        {
            if (string.IsNullOrEmpty(name))
            {
                snack_bar.Add("A name is required.", Severity.Error);
                return;
            }

            if (string.IsNullOrEmpty(keychain_password))
            {
                snack_bar.Add("A password is required.", Severity.Error);
                return;
            }

        }

        
        
        // Every input and button is disabled, and a render is forced before the awaited save work,
        // so the form cannot be edited or submitted twice while saving.
        disabled = true;
        await InvokeAsync(StateHasChanged);

        
        var desc = new VaultItemDescription();

        desc.Name = name;
        desc.TextDescription = description;
        // An untouched preview field falls back to the preview computed by the arguments.
        desc.Preview = title_preview ?? NewAccount.GetPreview();
        desc.PasswordHint = hint;
        desc.Section = NewAccount.Category;
        desc.Subsection = NewAccount.SubCategory;


        var sea = new VaultItemSaveEventArgs()
        {
            Description = desc,
            NewVaultItem = NewAccount,
            TargetVault = vault
        };

        // The parent handler runs before anything is converted or stored. If it sets CancelFlag,
        // the dialog closes as cancelled and nothing is saved.
        await OnSave.InvokeAsync(sea);

        if (sea.CancelFlag)
        {
            Cancel();
            return;
        }

        // The name and password are copied into the keychain arguments only after the handler has
        // run, and before ToVaultItem reads them.
        if (KeychainMode)
        {
            if (NewAccount is NewKeyChainKeyArgs kc)
            {
                kc.Name = name;
                kc.Password = keychain_password;
            }
        }

        var new_item = NewAccount?.ToVaultItem(desc);
        
        // A PasswordUnlock is always added; it holds the first password, or null when none was
        // given.
        var new_unlock = new PasswordUnlock
        {
            Password = additional_password_1
        };
        
        new_item.Description.Unlocks.Add(new_unlock);

        // With keychain storage on, the same password is also saved as a keychain key in the
        // target vault, and a KeyChainUnlock pointing at that key's Id is added as a second
        // unlock.
        if (save_on_keychain)
        {
            var keychain_desc = app_data.State.KeyChain.AddKey(new NewKeyChainUnlockArgs()
            {
                Name = "Vault Item Unlock",
                Password = additional_password_1
            }, vault);

            var new_unlock_chain = new KeyChainUnlock
            {
                KeyChainId = keychain_desc.Id,
                PasswordEntry = additional_password_1,
            };
        
            new_item.Description.Unlocks.Add(new_unlock_chain);
        }
        
        // This runs only after every unlock, including the optional keychain one, has been added
        // to the description.
        new_item.Description.Unlocks.Update(new_item);

        
        // The item is stored with the password, which may be null, and SaveAll then persists the
        // whole state before the success message appears.
        vault.Store(new_item.Description, additional_password_1, false);
        app_data.State.SaveAll();
        
        
        snack_bar.Add("Item successfully added to vault.", Severity.Success);
        
        // Closing with Ok(true) lets the caller tell a completed save apart from the Cancel path.
        MudDialog.Close(DialogResult.Ok(true));
    }

    /// <summary>
    /// Builds a 20-character password by picking each character from t with
    /// RandomNumberGenerator.GetInt32, which is uniform over the string's indices. The result goes
    /// into both fields, so it passes the match check and also clears the 12-character minimum.
    /// </summary>
    void GenerateRandomPassword()
    {
        string t = "1234567890-=!@#$%^&*()_+qwertyuiop[]asdfghjkl;'zxcvbnm,./QWERTYUIOP{}ASDFGHJKL:\"ZXCVBNM<>?|\\";;
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < 20; i++)
        {
            s.Append(t[RandomNumberGenerator.GetInt32(t.Length)]);
        }

        var st = s.ToString();
        additional_password_1 = st;
        additional_password_2 = st;
    }
}
