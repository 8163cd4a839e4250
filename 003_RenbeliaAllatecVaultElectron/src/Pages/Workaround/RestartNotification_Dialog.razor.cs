/*
 * Restart notice dialog that shows Description, with a default text; Confirm closes it with
 * Ok(true), while Cancel gives a canceled result the caller can tell apart.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Electron.Pages.Workaround
{
    public partial class RestartNotification_Dialog
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Inject] ISnackbar sb { get; set; } = default!;
        [Parameter]
        public string Description { get; set; } = "Allatec Vault will now restart.";
        void Confirm() => MudDialog.Close(DialogResult.Ok(true));

        void Cancel() => MudDialog.Cancel();
    }
}
