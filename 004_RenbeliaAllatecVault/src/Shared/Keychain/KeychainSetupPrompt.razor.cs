using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Keychain;

/// <summary>
/// Opens the master-password setup dialog once, on first render, when the keychain still uses its
/// default password; until the user has agreed to the terms of use, their dialog comes first.
/// </summary>
public class KeychainSetupPrompt : ComponentBase
{
    [Inject] AppData ad { get; set; }
    [Inject] private IDialogService dialog { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // OnAfterRenderAsync runs after every render. This guard keeps the dialog from opening
        // again on each re-render.
        if(!firstRender) { return; }
        if(!ad.State.Settings.UserHasAgreedToTermsOfService) { await Show<Dialog.TermsOfService_Dialog>("Terms of Use"); }
        if(!ad.State.KeyChain.Profile.IsUsingDefaultPassword) { return; }
        await Show<Dialog.KeychainSetup_Dialog>("Keychain Master Password");
    }

    private async Task Show<TDialog>(string title) where TDialog : ComponentBase
    {
        // The backdrop click and Escape are disabled, so the dialog is only left through its own
        // controls.
        await dialog.Show<TDialog>(title, new DialogOptions 
        { 
            BackdropClick = false, 
            CloseOnEscapeKey = false
        }).Result;
    }
}
