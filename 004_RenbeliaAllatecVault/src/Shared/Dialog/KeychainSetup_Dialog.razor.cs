/*
 * Code-behind for a dialog that sets the keychain master password, either typed twice or
 * generated. Set checks the password, flags processing and runs Set_ through InvokeAsync. Set_
 * then applies the password to the keychain profile, unloads the profile, saves all state and
 * creates a first restore point encrypted with the same password. On success is_done is set and
 * the carousel moves on. Confirm closes the dialog with Ok(true), and Cancel dismisses it.
 */
using Renbelia.Allatec.Vault.Shared.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using TextCopy;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class KeychainSetup_Dialog
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }


        [Inject] RestorePointsState rp { get; set; }
        [Inject] ISnackbar sb { get; set; }
        [Inject] IJSRuntime js { get; set; }
        [Inject] AppData ad { get; set; }

        private const string CopyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm-1 4H8c-1.1 0-1.99.9-1.99 2L6 21c0 1.1.89 2 1.99 2H19c1.1 0 2-.9 2-2V11l-6-6zM8 21V7h6v5h5v9H8z\"/>";
        private const string CheckIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>";


        private MudCarousel<object> carousel;

        private bool PasswordsMatch => 
            !string.IsNullOrEmpty(password_1) &&
            !string.IsNullOrEmpty(password_2) && 
            password_1 == password_2;

        private string password_1 = "";
        private string password_2 = "";

        /// <summary>
        /// Needs matching, non-empty entries of at least 15 characters, so a matched 14-character
        /// password is still rejected.
        /// </summary>
        private bool PasswordIsAcceptable => PasswordsMatch && (password_1.Length >= 15);

        private bool processing = false;
        private bool is_done = false;

        private async Task Set()
        {
            if (!PasswordIsAcceptable)
            {
                sb.Add($"Password is invalid.", Severity.Error);
                return;
            }

            // Raised before the work starts and cleared only on failure, so it stays set after
            // success.
            processing = true;

            await InvokeAsync(Set_);
        }

        private void Set_()
        {
            try
            {
                // The order matters: the password is set first, then the profile is unloaded, and
                // only then is all state saved.
                ad.State.KeyChain.Profile.SetPassword(password_1);

                ad.State.KeyChain.Profile.Unload();

                ad.State.SaveAll();

                // The restore point store is initialized with the new password before the first
                // point is added and written with the strong iteration level.
                rp.Initialize(password_1);
                rp.AddRestorePoint(Data.State_v2.PVState.DataFolder, "Created on keychain password set.");

                RestorePointsLoader.Save(
                    rp, Data.State_v2.PVState.DataFolder, BetterLists.EncryptionIterationLevel.strong);

                is_done = true;

                // Index 1 is the carousel's second slide, shown after success.
                carousel.MoveTo(1);
            }
            catch (Exception e)
            {
                // The failure is shown and Continue enabled again, so the user can retry.
                sb.Add("Failed to set the key chain password: " + e.Message, Severity.Error);
                processing = false;
            }
        }

        private void GeneratePassword()
        {
            var chars = "23456789-=qwertyuip[]asdfghjk'zxcvbnm./!@#$%^&*()_+QWERTYUPASDFGHJKLZXCVBNM<>{}?";
            // This local StringBuilder hides the injected snackbar of the same name inside this
            // method.
            var sb = new System.Text.StringBuilder();

            for (int i = 0; i < 15; i++)
            {
                // GetInt32 takes an exclusive upper bound, so each of the 15 characters is picked
                // uniformly from the whole pool by the cryptographic generator. This meets the
                // minimum length exactly.
                sb.Append(chars[System.Security.Cryptography.RandomNumberGenerator.GetInt32(chars.Length)]);
            }

            this.password_1 = sb.ToString();
            // Filling both fields makes PasswordsMatch true, so a generated password passes Set
            // without being retyped.
            this.password_2 = this.password_1;
        }

        private async Task CopyPassword()
        {
            var clip = new BlazorClipboard(js);
            await clip.SetTextAsync(password_1);
            sb.Add($"Copied password to clipboard.", Severity.Info);
        }

        private void Confirm()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }
    }
}
