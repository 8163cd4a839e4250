/*
 * Dialog whose Edit action closes it as confirmed and opens the settings page. Cancel just
 * dismisses it.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class VaultMustHavePasswordToLock_Dialog
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        private void Edit()
        {
            MudDialog.Close(DialogResult.Ok(true));
            // The two false arguments ask for neither a full page reload nor a replaced history
            // entry.
            navigation_manager.NavigateTo("/settings", false, false);
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }


        [Inject] private NavigationManager navigation_manager { get; set; }
    }
}
