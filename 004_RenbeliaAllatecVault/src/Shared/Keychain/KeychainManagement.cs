/*
 * Renders a card where the user changes the keychain password, built from three text fields, a
 * generate button, two live checklist lines and a set button. SetPassword first checks the current
 * password against the keychain. It then requires two matching new entries of at least 15
 * characters. After that it re-keys the keychain profile and the restore points, saves both, shows
 * the new password in a dialog and clears the form. While that runs, disable_busy greys out every
 * input and button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Keychain;

public class KeychainManagement : ComponentBase
{
    [Inject] private IDialogService dialog { get; set; }
    [Inject] private ISnackbar sb { get; set; }
    [Inject] Data.State.RestorePoints.RestorePointsState rp { get; set; }
    [Inject] AppData ad { get; set; }

    /// <summary>
    /// These start empty rather than null because the first render already reads
    /// new_password_1.Length. Each field's TextChanged callback writes the typed value back here.
    /// </summary>
    private string current_password = "";
    private string new_password_1 = "";
    private string new_password_2 = "";
    /// <summary>
    /// This is true only inside SetPassword, from after validation until the result dialog closes.
    /// Every field and button binds Disabled to it.
    /// </summary>
    private bool disable_busy = false;
    
    /// <summary>
    /// The sequence numbers are constants tied to each source position so that Blazor's diffing can
    /// match frames between renders. Keep them unique and unchanged, and keep every Open paired
    /// with its Close.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(2);
            card.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(4);
                header.AddAttribute(5, "Typo", Typo.h5);
                header.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, "Keychain Management")));
                header.CloseComponent();
            }));
            card.CloseComponent();
            card.AddMarkupContent(8, "\r\n    ");
            card.OpenComponent<MudCardContent>(9);
            card.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<TextEntryPlus<string>>(11);
                content.AddAttribute(12, "Disabled", disable_busy);
                content.AddAttribute(13, "Label", "Enter Current Keychain Password");
                // Pressing Enter in any of the three fields starts the same SetPassword as the Set
                // Password button.
                content.AddAttribute(14, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })));
                content.AddAttribute(15, "Text", current_password);
                content.AddAttribute(16, "TextChanged", EventCallback.Factory.Create<string>(this, value => current_password = value));
                content.CloseComponent();
                content.AddMarkupContent(17, "\r\n        ");
                content.OpenComponent<TextEntryPlus<string>>(18);
                content.AddAttribute(19, "Disabled", disable_busy);
                content.AddAttribute(20, "Label", "Enter New Keychain Password");
                content.AddAttribute(21, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })));
                content.AddAttribute(22, "Text", new_password_1);
                content.AddAttribute(23, "TextChanged", EventCallback.Factory.Create<string>(this, value => new_password_1 = value));
                content.CloseComponent();
                content.AddMarkupContent(24, "\r\n        ");
                content.OpenComponent<TextEntryPlus<string>>(25);
                content.AddAttribute(26, "Disabled", disable_busy);
                content.AddAttribute(27, "Label", "Re-enter New Keychain Password");
                content.AddAttribute(28, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })));
                content.AddAttribute(29, "Text", new_password_2);
                content.AddAttribute(30, "TextChanged", EventCallback.Factory.Create<string>(this, value => new_password_2 = value));
                content.CloseComponent();
                content.AddMarkupContent(31, "\r\n        ");
                content.OpenComponent<MudButton>(32);
                content.AddAttribute(33, "Disabled", disable_busy);
                content.AddAttribute(34, "Color", Color.Primary);
                content.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GeneratePassword));
                content.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, "Generate Password")));
                content.CloseComponent();
                content.AddMarkupContent(38, "\r\n        ");
                content.OpenComponent<MudStack>(39);
                content.AddAttribute(40, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(41);
                    stack.AddAttribute(42, "Typo", Typo.button);
                    stack.AddAttribute(43, "Style", "display: flex; gap: 5px; align-items: center;");
                    stack.AddAttribute(44, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenComponent<MudIcon>(45);
                        text.AddAttribute(46, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>");
                        text.AddAttribute(47, "Color", PasswordsMatch ? Color.Success : Color.Dark);
                        text.CloseComponent();
                        text.AddContent(48, "Passwords must match");
                    }));
                    stack.CloseComponent();
                    stack.AddMarkupContent(49, "\r\n            ");
                    stack.OpenComponent<MudText>(50);
                    stack.AddAttribute(51, "Typo", Typo.button);
                    stack.AddAttribute(52, "Style", "display: flex; gap: 5px; align-items: center;");
                    stack.AddAttribute(53, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenComponent<MudIcon>(54);
                        text.AddAttribute(55, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>");
                        // The counter turns green at 15 or more characters in the first new field.
                        // For example, 9 typed shows "9/15" in dark and 20 shows "20/15" in green.
                        // The second field is covered by the match check instead.
                        text.AddAttribute(56, "Color", new_password_1.Length >= 15 ? Color.Success : Color.Dark);
                        text.CloseComponent();
                        text.AddContent(57, new_password_1.Length);
                        text.AddContent(58, "/15 characters");
                    }));
                    stack.CloseComponent();
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
            card.AddMarkupContent(59, "\r\n    ");
            card.OpenComponent<MudCardActions>(60);
            card.AddAttribute(61, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(62);
                actions.AddAttribute(63, "Disabled", disable_busy);
                actions.AddAttribute(64, "Color", Color.Primary);
                actions.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetPassword));
                actions.AddAttribute(66, "ChildContent", (RenderFragment)(text => text.AddContent(67, "Set Password")));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }


    /// <summary>
    /// Both entries must be non-empty and equal under ordinal string comparison. Two empty fields
    /// therefore do not count as a match, so the checklist starts out dark.
    /// </summary>
    private bool PasswordsMatch 
    {
        get 
        {
            return !string.IsNullOrEmpty(new_password_1) && !string.IsNullOrEmpty(new_password_2) && new_password_1 == new_password_2;
        }
    }

    /// <summary>
    /// This is the gate SetPassword applies. Two equal 14-character entries still fail it.
    /// </summary>
    private bool PasswordIsAcceptable 
    {
        get 
        {
            return PasswordsMatch && new_password_1.Length >= 15;
        }
    }

    private void GeneratePassword()
    {
        // Each of the 15 characters is drawn independently from the 80 characters of source.
        // RandomNumberGenerator.GetInt32 supplies a cryptographically random index in [0,
        // source.Length). Both fields receive the result, so the match check passes immediately.
        string source = "23456789" + "-=qwertyuip[]asdfghjk'zxcvbnm./" + "!@#$%^&*()_+" + "QWERTYUPASDFGHJKLZXCVBNM" + "<>{}?";

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int idx = 0; idx < 15; ++idx)
        {
            sb.Append(source[System.Security.Cryptography.RandomNumberGenerator.GetInt32(source.Length)]);
        }

        new_password_1 = sb.ToString();
        new_password_2 = new_password_1;
    }

    private async Task SetPassword()
    {
        // The current password must be non-empty and accepted by the keychain. On failure only a
        // snackbar error appears and nothing is changed.
        if (string.IsNullOrEmpty(current_password) || !ad.State.KeyChain.PasswordMatches(current_password))
        {
            sb.Add("Given password is incorrect.", severity: Severity.Error);
            return;
        }

        if (!PasswordIsAcceptable)
        {
            sb.Add("New password is invalid or doesn't match.", severity: Severity.Error);
            return;
        }

        // The form is disabled and a render is forced before the slow work, so the user cannot
        // edit or resubmit partway through.
        disable_busy = true;
        await InvokeAsync(StateHasChanged);
        // The profile is loaded with the current password only if it is not already loaded.
        // SetPassword then runs on a loaded profile, and Unload follows immediately.
        if (!ad.State.KeyChain.Profile.IsLoaded)
        {
            ad.State.KeyChain.Profile.LoadAllPrivate(Data.State.VaultsGroup.Vaults.LoginMethods.LoginMethodsState.LoginMethodType.password, current_password);
        }

        ad.State.KeyChain.Profile.SetPassword(new_password_1);
        ad.State.KeyChain.Profile.Unload();
        // Restore points are re-keyed from the old password to the new one. App state and restore
        // points are then both written, with the restore points going to PVState.DataFolder at the
        // standard iteration level.
        rp.ChangePassword(current_password, new_password_1);
        ad.State.SaveAll();
        Data.State.RestorePoints.RestorePointsLoader.Save(rp, Data.State_v2.PVState.DataFolder, BetterLists.EncryptionIterationLevel.standard);
        
        // This dialog has no close button and ignores Escape and backdrop clicks. The form is
        // cleared only after the dialog returns a result.
        await dialog.Show<Dialog.KeychainPasswordDisplay_Dialog>("Keychain Password Reset", new DialogParameters 
        {
            { nameof(Dialog.KeychainPasswordDisplay_Dialog.Password), new_password_1 },
        }, new DialogOptions { CloseButton = false, CloseOnEscapeKey = false, BackdropClick = false }).Result;

        // The early returns above happen before disable_busy is set, so only this path needs to
        // re-enable the form.
        current_password = "";
        new_password_1 = "";
        new_password_2 = "";
        disable_busy = false;
        await InvokeAsync(StateHasChanged);
        sb.Add("Updated Keychain password.", severity: Severity.Success);
    }
}
