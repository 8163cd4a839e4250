/*
 * Dialog that unlocks the keychain with the master password. Unlock ignores calls while one is
 * already running, then checks the password against the profile's password login method. Only on a
 * match are the profile's private parts loaded and the dialog closed with Ok(true). A wrong
 * password shows an error and clears the flag so the user can retry.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class KeychainUnlock_Dialog
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }




        [Parameter] public int ItemCount { get; set; }

        [Inject] ISnackbar sb { get; set; }
        [Inject] AppData ad { get; set; }





        private PasswordEntry entry;


        private bool unlocking = false;

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private async Task Unlock(string password)
        {
            if (unlocking)
            {
                return;
            }

            unlocking = true;

            // Rerenders so the busy state shows before the password check runs.
            await InvokeAsync(StateHasChanged);

            var kp = ad.State.KeyChain.Profile;

            if (!kp.PasswordMatches(
                    LoginMethodsState.LoginMethodType.password,
                    password))
            {
                sb.Add("Incorrect master password.", Severity.Error);
                unlocking = false;


                return;
            }

            kp.LoadAllPrivate(
                LoginMethodsState.LoginMethodType.password,
                password);
           
            await InvokeAsync(() => { MudDialog.Close(DialogResult.Ok(true)); });
        }
    }
}
