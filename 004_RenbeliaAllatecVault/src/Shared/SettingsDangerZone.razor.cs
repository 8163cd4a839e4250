/*
 * Settings actions that delete the active vault or reset the keychain, each opening a MudBlazor
 * dialog and awaiting its result first. Vault deletion hands the active vault's Id to the dialog,
 * then raises RefreshRequest whatever the dialog returned.
 */
using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Services;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Dialog;

namespace Renbelia.Allatec.Vault.Shared;

public partial class SettingsDangerZone
{
    [Inject] ISnackbar sb { get; set; }
    [Inject] NavigationManager nav { get; set; }
    [Inject] AppData ad { get; set; }
    [Inject] IDialogService dialog { get; set; }


    [Parameter] public EventCallback RefreshRequest { get; set; }

    async Task DeleteVault()
    {
        var resp = await dialog.Show<DeleteVault_Dialog>("Delete Vault", new DialogParameters{
            {"VaultId",ad.State.Vaults.Active.Id},
        }).Result;
        await RefreshRequest.InvokeAsync();
    }

    async Task ResetKeychain()
    {
        //confirmation
        var resp = await dialog.Show<ResetKeychain_Dialog>("Reset Keychain").Result;

        if (resp.Canceled)
        {
            return;
        }

        //execution
        await ad.State.ResetKeychain();
        // State is saved straight after the reset, before the setup dialog, and again once setup
        // closes.
        ad.State.SaveAll();

        // Backdrop clicks and the Escape key are turned off for the setup dialog.
        var resp2 = await dialog.Show<KeychainSetup_Dialog>("Setup Keychain", new DialogOptions
        {
            BackdropClick = false,
            CloseOnEscapeKey = false
        }).Result;
        ad.State.SaveAll();
        sb.Add("Reset keychain.", Severity.Success);
        // Passing true forces a full browser reload instead of a client-side route change.
        nav.NavigateTo("/", true);
    }
}
