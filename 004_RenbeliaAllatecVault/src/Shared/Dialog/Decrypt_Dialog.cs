/*
 * Prompts for a password inside a MudBlazor dialog. It shows Summary and embeds a PasswordEntry
 * that receives the Challenge, Hint and CustomValidation parameters unchanged. Confirm's only
 * caller is PasswordEntry's OnValidPasswordSubmit callback, which closes the dialog with the
 * submitted password as its result data. The Submit button does not close the dialog itself; it
 * calls TrySubmit on the captured PasswordEntry reference. The Cancel button appears only when
 * AllowCancel is true.
 */
using System;
using System.Threading.Tasks;
using BetterLists;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class Decrypt_Dialog : ComponentBase
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
        [Inject] ISnackbar snack_bar { get; set; } = default!;
        /// <summary>
        /// Defaults to true, so callers must pass false to hide the Cancel button.
        /// </summary>
        [Parameter] public bool AllowCancel { get; set; } = true;
        /// <summary>
        /// Forwarded unchanged to PasswordEntry; this dialog never reads its parts.
        /// </summary>
        [Parameter] public Tuple<string, EncryptionIterationLevel> Challenge { get; set; }
        [Parameter] public string Hint { get; set; }
        /// <summary>
        /// Forwarded to PasswordEntry as is; this dialog never calls it.
        /// </summary>
        [Parameter] public Func<string, Task<string>> CustomValidation { get; set; }
        [Parameter] public string Summary { get; set; }

        /// <summary>
        /// The awaiting caller gets the password string as the Ok result's data.
        /// </summary>
        void Confirm(string password) => MudDialog.Close(DialogResult.Ok(password));
        void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// Filled by the reference capture during rendering, so it is null until the first render
        /// has run; the Submit handler reads it.
        /// </summary>
        private PasswordEntry password_entry;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, Summary)));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n        ");
                content.OpenComponent<PasswordEntry>(6);
                content.AddAttribute(7, "OnValidPasswordSubmit", EventCallback.Factory.Create<string>(this,
                    (Func<string, Task>)(async p => await InvokeAsync(() => Confirm(p)))));
                content.AddAttribute(8, "Challenge", Challenge);
                content.AddAttribute(9, "Hint", Hint);
                content.AddAttribute(10, "CustomValidation", CustomValidation);
                // The captured instance is what lets the Submit button in DialogActions reach the
                // entry component.
                content.AddComponentReferenceCapture(11, value => password_entry = (PasswordEntry)value);
                content.CloseComponent();
            }));
            builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
            {
                // When this is false, only the spacer and Submit are rendered, and the spacer
                // keeps Submit at the same edge.
                if (AllowCancel)
                {
                    actions.OpenComponent<MudButton>(13);
                    actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    actions.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Cancel")));
                    actions.CloseComponent();
                }
                actions.OpenComponent<MudSpacer>(17);
                actions.CloseComponent();
                actions.AddMarkupContent(18, "\r\n        ");
                actions.OpenComponent<MudButton>(19);
                actions.AddAttribute(20, "Color", Color.Primary);
                actions.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    (Func<Task>)(async () => await password_entry.TrySubmit())));
                actions.AddAttribute(22, "Variant", Variant.Filled);
                actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Submit")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
