/*
 * Restore-confirmation dialog: Confirm closes it with the typed password as the Ok result only
 * after PasswordMatches accepts it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Electron.Pages.Workaround
{
    public partial class ConfirmRestore_Dialog
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        [Inject] ISnackbar sb { get; set; } = default!;

        [Parameter]
        public Func<string, bool> PasswordMatches { get; set; } 
        string password = "";

        void Confirm()
        {
            // An empty password is rejected before PasswordMatches is called, so the delegate
            // never receives an empty string, and the dialog stays open after the error.
            if (string.IsNullOrEmpty(password) || !PasswordMatches(password))
            {
                sb.Add("Keychain password is not correct. Restore points are encrypted with your keychain password.", Severity.Error);
                return;
            }
            MudDialog.Close(DialogResult.Ok(password));
        }

        void Cancel() => MudDialog.Cancel();
    }
}
