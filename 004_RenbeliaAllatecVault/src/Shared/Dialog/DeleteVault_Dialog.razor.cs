/*
 * Code-behind for a dialog that deletes one vault profile after the user retypes its name. On init
 * it looks up the profile by VaultId in shared app state. Confirm then deletes it, saves state
 * only when deletion returns true, reloads the root page and closes the dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Data.State;

namespace Renbelia.Allatec.Vault.Shared.Dialog;

public partial class DeleteVault_Dialog
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;

    [Parameter] public string VaultId { get; set; } = null!;

    protected override void OnInitialized()
    {
        // If no vault matches, FirstOrDefault yields null, so the dialog fails to initialise.
        vault = ad.State.Vaults.Where(x => x.Id == VaultId).FirstOrDefault();
        if (vault == null)
        {
            throw new Exception($"Internal error 8340: Failed to get vault to delete.");
        }
        base.OnInitialized();
    }

    void Cancel() => MudDialog.Cancel();

    async Task Confirm()
    {
        // String inequality is ordinal and case-sensitive, so an untouched null field never
        // matches a non-null name.
        if (vault.Info.Name != confirm_name)
        {
            sb.Add("Type the name of the vault to continue.", Severity.Error);
            return;
        }

        try
        {
            if (await ad.State.Vaults.DeleteProfile(vault))
            {
                ad.State.SaveAll();
            }
            // Navigation runs whether or not DeleteProfile returned true, and forceLoad bypasses
            // client-side routing.
            nav.NavigateTo("/", true);
        }
        catch (Exception x)
        {
            // Errors from deleting, saving or navigating leave the dialog open.
            sb.Add(x.Message, Severity.Error);
            return;
        }

        sb.Add($"Successfully deleted vault: {vault.Info.Name}. " 
                + $"If the wrong vault was deleted, shut down your computer immediately and boot " 
                + $"into a file recovery software.",
            Severity.Info);

        await InvokeAsync(() =>
        {
            MudDialog.Close(DialogResult.Ok(true));
        });
    }
    
    [Inject] NavigationManager nav { get; set; } = null!;
    [Inject] ISnackbar sb { get; set; } = null!;
    [Inject] AppData ad { get; set; } = null!;

    private VaultProfile vault;
    private string confirm_name;
}
