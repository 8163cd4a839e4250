using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Keychain;

/// <summary>
/// Opens the master-password setup dialog once, on first render, when the keychain still uses its
/// default password.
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
        if(!ad.State.KeyChain.Profile.IsUsingDefaultPassword) { return; }
        await Show();
    }

    private async Task Show()
    {
        // The backdrop click and Escape are disabled, so the dialog is only left through its own
        // controls.
        await dialog.Show<Dialog.KeychainSetup_Dialog>("Keychain Master Password", new DialogOptions 
        { 
            BackdropClick = false, 
            CloseOnEscapeKey = false
        }).Result;
    }
}
