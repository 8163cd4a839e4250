/*
 * A password input component that checks the entered text and then passes it to its parent, or
 * recovers a password through a questionnaire dialog or the keychain. Typed and appended text goes
 * through the Password property, so every change reaches the parent through OnPasswordUpdate.
 * TrySubmit runs its checks in a fixed order and calls OnValidPasswordSubmit only when all of them
 * pass. Both recovery paths report their result through the OnRecovery callback.
 */
using BetterLists;
using static Renbelia.EmojiList;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared
{
    public partial class PasswordEntry
    {
        private const string visibility_outlined_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6.5c3.79 0 7.17 2.13 8.82 5.5-1.65 3.37-5.02 5.5-8.82 5.5S4.83 15.37 3.18 12C4.83 8.63 8.21 6.5 12 6.5m0-2C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zm0 5c1.38 0 2.5 1.12 2.5 2.5s-1.12 2.5-2.5 2.5-2.5-1.12-2.5-2.5 1.12-2.5 2.5-2.5m0-2c-2.48 0-4.5 2.02-4.5 4.5s2.02 4.5 4.5 4.5 4.5-2.02 4.5-4.5-2.02-4.5-4.5-4.5z\"/>";
        private const string visibility_filled_icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>";
        private const string emoji_icon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g/><g><circle cx=\"15.5\" cy=\"9.5\" r=\"1.5\"/><circle cx=\"8.5\" cy=\"9.5\" r=\"1.5\"/><path d=\"M12,18c2.28,0,4.22-1.66,5-4H7C7.78,16.34,9.72,18,12,18z\"/><path d=\"M11.99,2C6.47,2,2,6.48,2,12c0,5.52,4.47,10,9.99,10C17.52,22,22,17.52,22,12C22,6.48,17.52,2,11.99,2z M12,20 c-4.42,0-8-3.58-8-8c0-4.42,3.58-8,8-8s8,3.58,8,8C20,16.42,16.42,20,12,20z\"/></g></g>";
        private const string questionnaire_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M2 17h2v.5H3v1h1v.5H2v1h3v-4H2v1zm1-9h1V4H2v1h1v3zm-1 3h1.8L2 13.1v.9h3v-1H3.2L5 10.9V10H2v1zm5-6v2h14V5H7zm0 14h14v-2H7v2zm0-6h14v-2H7v2z\"/>";
        private const string keychain_icon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>";

        /// <summary>
        /// Item1 and Item2 are passed to LoadItem.PasswordMatches along with the entered password;
        /// when Challenge is null, TrySubmit skips that check entirely.
        /// </summary>
        [Parameter]
        public Tuple<string, EncryptionIterationLevel> Challenge { get; set; }

        [Parameter]
        public string Hint { get; set; }

        [Parameter]
        public EventCallback<string> OnValidPasswordSubmit { get; set; }

        [Parameter]
        public EventCallback<Tuple<VaultItemUnlock.VaultItemUnlockType, string>> OnRecovery { get; set; }

        [Parameter]
        public VaultItemUnlocks RecoveryOptions { get; set; }

        [Parameter]
        public EventCallback<string> OnPasswordUpdate { get; set; }

        [Parameter]
        public Variant Variant { get; set; }

        /// <summary>
        /// Returns an error message for the given password; a null or empty result counts as valid,
        /// and any other text is shown as an error.
        /// </summary>
        [Parameter]
        public Func<string, Task<string>> CustomValidation { get; set; }

        /// <summary>
        /// Starts masked; ToggleView switches between Password and Text so the entry can be
        /// revealed.
        /// </summary>
        InputType input_type = InputType.Password;
        [Inject]
        AppData ad { get; set; }
        [Inject]
        IDialogService dialog_service { get; set; }
        [Inject]
        ISnackbar snack_bar { get; set; }

        private bool disabled_backing;
        [Parameter]
        public bool Disabled
        {
            get => disabled_backing;
            // Returning early on an unchanged value means the emoji menu is closed only on a real
            // switch from disabled to enabled.
            set
            {
                if (value == disabled_backing)
                    return;

                disabled_backing = value;

                if (!value)
                {
                    emoji_menu_open = false;
                }
            }
        }

        /// <summary>
        /// Assigns through Password rather than the backing field so that OnPasswordUpdate fires; a
        /// null password is replaced rather than concatenated.
        /// </summary>
        void AddText(string text)
        {
            if (Password == null)
                Password = text;
            else
                Password += text;
        }

        bool emoji_menu_open = false;
        private string password_backing;
        public string Password
        {
            get => password_backing;
            set
            {
                // Every assignment notifies the parent, even when the value is unchanged; the
                // InvokeAsync task is not awaited.
                password_backing = value;
                OnPasswordUpdate.InvokeAsync(password_backing);
            }
        }


        bool show_hint = false;
        void ToggleView()
        {
            input_type = input_type == InputType.Password ? InputType.Text : InputType.Password;
        }

        /// <summary>
        /// Each failed check shows a snackbar error and stops, so the parent's submit callback runs
        /// only after all checks pass.
        /// </summary>
        public async Task TrySubmit()
        {
            if (string.IsNullOrEmpty(Password))
            {
                snack_bar.Add("No password provided.", Severity.Error);
                return;
            }

            // The challenge check runs before custom validation, so CustomValidation only ever
            // sees a password that matches the challenge.
            if (Challenge != null && !LoadItem.PasswordMatches(Challenge.Item1, Password, Challenge.Item2))
            {
                snack_bar.Add("Given password is incorrect.", Severity.Error);
                return;
            }

            if (CustomValidation != null)
            {
                string error_message = await CustomValidation.Invoke(Password);
                if (!string.IsNullOrEmpty(error_message))
                {
                    snack_bar.Add(error_message, Severity.Error);
                    return;
                }
            }

            await OnValidPasswordSubmit.InvokeAsync(Password);
        }

        async Task ShowQuestionnaireRecovery(VaultItemUnlock ro)
        {
            var parameters = new DialogParameters();
            // The dialog receives this component's OnRecovery callback, so the dialog itself
            // reports the recovered item to the parent.
            parameters["OnItemRecovered"] = this.OnRecovery;
            parameters["Recovery"] = ro;
            var dialog = await dialog_service.Show<QuestionnaireAnswerForm_Dialog>("Questionnaire Recovery", parameters).Result;
        }

        /// <summary>
        /// Reads the password stored under the recovery's keychain id and sends a keychain-type
        /// recovery key to the parent.
        /// </summary>
        async Task KeychainRecovery(KeyChainUnlock recovery)
        {
            bool re_lock = false;
            if (!ad.State.KeyChain.Profile.IsLoaded)
            {
                // Records that this method loaded the keychain, so it can unload it again
                // afterwards and leave the keychain as it was before.
                re_lock = true;

                var dialog = await dialog_service.Show<KeychainUnlock_Dialog>("Unlock Keychain").Result;

                // A cancelled unlock ends recovery with nothing to undo.
                if (dialog.Canceled)
                    return;
            }

            var ent = ad.State.KeyChain.Profile.GetFromId(recovery.KeyChainId);
            var vi = ad.State.KeyChain.Profile.GetItem(ent, VaultItemUnlock.VaultItemUnlockType.password, null, false);
            // PasswordEntry is set from the keychain item's "Password" value before GetKey is
            // called below.
            recovery.PasswordEntry = (string)vi.Values["Password"].Data;

            await this.OnRecovery.InvokeAsync(new Tuple<VaultItemUnlock.VaultItemUnlockType, string>(VaultItemUnlock.VaultItemUnlockType.keychain, recovery.GetKey()));
            // Unloading happens only after the parent's callback has completed, and only when this
            // method did the loading.
            if (re_lock)
                ad.State.KeyChain.Profile.Unload();
        }
    }
}
