using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Keychain;

/// <summary>
/// Card for changing the keychain master password: current password, new password entered twice, a
/// generator, and live indicators for matching entries and the 15-character minimum.
/// </summary>
public class KeychainManagement : ComponentBase
{
    [Inject] private IDialogService dialog { get; set; }
    [Inject] private ISnackbar sb { get; set; }
    [Inject] Data.State.RestorePoints.RestorePointsState rp { get; set; }
    [Inject] AppData ad { get; set; }

    private string current_password = "";
    private string new_password_1 = "";
    private string new_password_2 = "";
    /// <summary>
    /// Set while SetPassword runs, and not cleared until the new-password dialog is closed. Every
    /// input and button renders disabled from it, which stops a second submit mid-change.
    /// </summary>
    private bool disable_busy = false;
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
__builder.OpenComponent<MudBlazor.MudCard>(0);
__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<MudBlazor.MudCardHeader>(2);
__builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
__builder3.OpenComponent<MudBlazor.MudText>(4);
__builder3.AddAttribute(5, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.h5));
__builder3.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
__builder4.AddContent(7, "Keychain Management");
}
));
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
__builder2.AddMarkupContent(8, "\r\n    ");
__builder2.OpenComponent<MudBlazor.MudCardContent>(9);
__builder2.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
__builder3.OpenComponent<TextEntryPlus<string>>(11);
__builder3.AddAttribute(12, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                   disable_busy
));
__builder3.AddAttribute(13, "Label", "Enter Current Keychain Password");
// Enter in any of the three fields submits the same way as the Set Password button, so these
// checks still run first.
__builder3.AddAttribute(14, "OnKeyDown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, (e) =>
                                               global::Renbelia.Allatec.Vault.Utility.EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })
)));
__builder3.AddAttribute(15, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                          current_password
));
__builder3.AddAttribute(16, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => current_password = __value, 
                                                                       current_password
))));
__builder3.CloseComponent();
__builder3.AddMarkupContent(17, "\r\n        ");
__builder3.OpenComponent<TextEntryPlus<string>>(18);
__builder3.AddAttribute(19, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                   disable_busy
));
__builder3.AddAttribute(20, "Label", "Enter New Keychain Password");
__builder3.AddAttribute(21, "OnKeyDown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, (e) =>
                                               global::Renbelia.Allatec.Vault.Utility.EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })
)));
__builder3.AddAttribute(22, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                          new_password_1
));
__builder3.AddAttribute(23, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => new_password_1 = __value, 
                                                                       new_password_1
))));
__builder3.CloseComponent();
__builder3.AddMarkupContent(24, "\r\n        ");
__builder3.OpenComponent<TextEntryPlus<string>>(25);
__builder3.AddAttribute(26, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                   disable_busy
));
__builder3.AddAttribute(27, "Label", "Re-enter New Keychain Password");
__builder3.AddAttribute(28, "OnKeyDown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, (e) =>
                                               global::Renbelia.Allatec.Vault.Utility.EventHelper.InvokeIfEnter(e, () => { InvokeAsync(SetPassword); })
)));
__builder3.AddAttribute(29, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                          new_password_2
));
__builder3.AddAttribute(30, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => new_password_2 = __value, 
                                                                       new_password_2
))));
__builder3.CloseComponent();
__builder3.AddMarkupContent(31, "\r\n        ");
__builder3.OpenComponent<MudBlazor.MudButton>(32);
__builder3.AddAttribute(33, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
             disable_busy
));
__builder3.AddAttribute(34, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Color.Primary));
__builder3.AddAttribute(35, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                                         GeneratePassword
)));
__builder3.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                                                 __builder4.AddContent(37, "Generate Password");
}
));
__builder3.CloseComponent();
__builder3.AddMarkupContent(38, "\r\n        ");
__builder3.OpenComponent<MudBlazor.MudStack>(39);
__builder3.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
__builder4.OpenComponent<MudBlazor.MudText>(41);
__builder4.AddAttribute(42, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.button));
__builder4.AddAttribute(43, "Style", "display: flex; gap: 5px; align-items: center;");
__builder4.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
__builder5.OpenComponent<MudBlazor.MudIcon>(45);
__builder5.AddAttribute(46, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>");
// Re-evaluated on every render, so the match indicator follows each keystroke through the
// TextChanged callbacks.
__builder5.AddAttribute(47, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(PasswordsMatch ? MudBlazor.Color.Success : MudBlazor.Color.Dark));
__builder5.CloseComponent();
                                                                                                                                  __builder5.AddContent(48, "Passwords must match");
}
));
__builder4.CloseComponent();
__builder4.AddMarkupContent(49, "\r\n            ");
__builder4.OpenComponent<MudBlazor.MudText>(50);
__builder4.AddAttribute(51, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Typo.button));
__builder4.AddAttribute(52, "Style", "display: flex; gap: 5px; align-items: center;");
__builder4.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
__builder5.OpenComponent<MudBlazor.MudIcon>(54);
__builder5.AddAttribute(55, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>");
// Only the first entry is measured here. PasswordIsAcceptable also requires a match, so checking
// the first entry is enough.
__builder5.AddAttribute(56, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(new_password_1.Length >= 15 ? MudBlazor.Color.Success : MudBlazor.Color.Dark));
__builder5.CloseComponent();
                                                                                                                                      __builder5.AddContent(57, 
                                               new_password_1.Length
                                    );
__builder5.AddContent(58, "/15 characters");
}
));
__builder4.CloseComponent();
}
));
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
__builder2.AddMarkupContent(59, "\r\n    ");
__builder2.OpenComponent<MudBlazor.MudCardActions>(60);
__builder2.AddAttribute(61, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
__builder3.OpenComponent<MudBlazor.MudButton>(62);
__builder3.AddAttribute(63, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                 disable_busy
));
__builder3.AddAttribute(64, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(MudBlazor.Color.Primary));
__builder3.AddAttribute(65, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                                           SetPassword
)));
__builder3.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                                                   __builder4.AddContent(67, "Set Password");
}
));
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
}
));
__builder.CloseComponent();
    }


    private bool PasswordsMatch 
    {
        get 
        {
            // Both entries must be non-empty, so two blank fields never count as matching.
            return !string.IsNullOrEmpty(new_password_1) && !string.IsNullOrEmpty(new_password_2) && new_password_1 == new_password_2;
        }
    }

    private bool PasswordIsAcceptable 
    {
        get 
        {
            // Length is counted in UTF-16 chars. The 15 here must stay in step with the
            // generator's loop count and the "/15 characters" indicator.
            return PasswordsMatch && new_password_1.Length >= 15;
        }
    }

    private void GeneratePassword()
    {
        string source = "23456789" + "-=qwertyuip[]asdfghjk'zxcvbnm./" + "!@#$%^&*()_+" + "QWERTYUPASDFGHJKLZXCVBNM" + "<>{}?";

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Fifteen picks give exactly the minimum length, so a generated password always passes the
        // length check.
        for (int idx = 0; idx < 15; ++idx)
        {
            // RandomNumberGenerator.GetInt32 returns a cryptographically strong value in [0,
            // source.Length). That makes the index always valid and unbiased.
            sb.Append(source[System.Security.Cryptography.RandomNumberGenerator.GetInt32(source.Length)]);
        }

        new_password_1 = sb.ToString();
        // Filling both entries makes PasswordsMatch true at once, so the user can submit without
        // retyping the generated value.
        new_password_2 = new_password_1;
    }

    private async Task SetPassword()
    {
        // The current password is verified before anything is changed. An empty entry is rejected
        // without calling PasswordMatches.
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

        // Re-render before the slow work so the disabled state shows while the profile loads and
        // the data saves.
        disable_busy = true;
        await InvokeAsync(StateHasChanged);
        // Private data has to be loaded with the old password before SetPassword can re-protect it
        // under the new one. If it is already loaded, that step is skipped.
        if (!ad.State.KeyChain.Profile.IsLoaded)
        {
            ad.State.KeyChain.Profile.LoadAllPrivate(Data.State.VaultsGroup.Vaults.LoginMethods.LoginMethodsState.LoginMethodType.password, current_password);
        }

        ad.State.KeyChain.Profile.SetPassword(new_password_1);
        // Unloading after the change keeps decrypted private data out of memory once it has been
        // re-protected.
        ad.State.KeyChain.Profile.Unload();
        // Restore points are re-keyed from the old password to the new one. For this,
        // current_password must still hold the old value, so clearing the fields has to wait until
        // afterward.
        rp.ChangePassword(current_password, new_password_1);
        ad.State.SaveAll();
        // Restore points are saved separately from ad.State.SaveAll, so both saves are needed to
        // keep the stored data consistent with the new password.
        Data.State.RestorePoints.RestorePointsLoader.Save(rp, Data.State_v2.PVState.DataFolder, BetterLists.EncryptionIterationLevel.standard);
        
        // The dialog has no close button, no Escape key and no backdrop click, and awaiting Result
        // blocks until the user dismisses it on purpose. This gives them the chance to see the new
        // password first.
        await dialog.Show<Dialog.KeychainPasswordDisplay_Dialog>("Keychain Password Reset", new DialogParameters 
        {
            { nameof(Dialog.KeychainPasswordDisplay_Dialog.Password), new_password_1 },
        }, new DialogOptions { CloseButton = false, CloseOnEscapeKey = false, BackdropClick = false }).Result;

        // The fields are only cleared after the dialog closes, because the dialog was given the
        // new password from new_password_1.
        current_password = "";
        new_password_1 = "";
        new_password_2 = "";
        disable_busy = false;
        await InvokeAsync(StateHasChanged);
        sb.Add("Updated Keychain password.", severity: Severity.Success);
    }
}
