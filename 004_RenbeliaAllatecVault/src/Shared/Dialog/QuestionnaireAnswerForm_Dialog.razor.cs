/*
 * Hosts a RecoveryQuestionnaireCreator in a dialog to check a user's recovery answers for a stored
 * item. The dialog's own Submit button calls the captured creator's TrySubmit, and Submit is wired
 * in as the creator's OnSubmit handler. Submit derives a key from the answers and, if it matches,
 * reports it through OnItemRecovered and then closes with Ok(true). Wrong answers leave the dialog
 * open with an error snackbar, and Cancel ends it as canceled.
 */
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class QuestionnaireAnswerForm_Dialog : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenElement(2, "div");
                // A fixed 500px height with overflow auto makes long questionnaires scroll inside
                // the dialog instead of growing it.
                content.AddAttribute(3, "style", "\r\n            width: 100%; \r\n            height: 500px;\r\n            overflow: auto;\r\n            ");
                content.OpenElement(4, "div");
                content.AddAttribute(5, "style", "height: contain;");
                content.OpenComponent<RecoveryQuestionnaireCreator>(6);
                content.AddAttribute(7, "OnSubmit", EventCallback.Factory.Create<QuestionnaireRecovery>(this, Submit));
                content.AddAttribute(8, "Answer", Recovery);
                content.AddAttribute(9, "HideButtons", true);
                content.AddAttribute(10, "HideHeader", true);
                // Stores the child instance after it renders so the Submit action can call
                // TrySubmit on it. The field holds nothing before the first render.
                content.AddComponentReferenceCapture(11, value => questionnaire = (RecoveryQuestionnaireCreator)value);
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(13);
                actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(17, "\r\n        ");
                actions.OpenComponent<MudSpacer>(18);
                actions.CloseComponent();
                actions.AddMarkupContent(19, "\r\n        ");
                actions.OpenComponent<MudButton>(20);
                actions.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { questionnaire.TrySubmit(); }));
                actions.AddAttribute(22, "Color", Color.Primary);
                actions.AddAttribute(23, "Variant", Variant.Filled);
                actions.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Submit")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        [Parameter, EditorRequired]
        public QuestionnaireRecovery Recovery { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree. Only the Submit action reads it.
        /// </summary>
        RecoveryQuestionnaireCreator questionnaire;

        /// <summary>
        /// Receives the questionnaire unlock type together with the derived key once the answers
        /// match.
        /// </summary>
        [Parameter]
        public EventCallback<Tuple<VaultItemUnlock.VaultItemUnlockType, string>> OnItemRecovered { get; set; }
        /// <summary>
        /// The callback is awaited before Confirm, so the parent has handled the key before the
        /// dialog result is delivered. For example, correct answers give a key that PasswordMatches
        /// accepts: the event fires, then the dialog closes with Ok(true). Otherwise nothing is
        /// raised and the user can edit the answers and submit again.
        /// </summary>
        private async Task Submit(QuestionnaireRecovery r)
        {
            string key = r.GetKey();
            if (r.PasswordMatches(key))
            {
                await OnItemRecovered.InvokeAsync(new(VaultItemUnlock.VaultItemUnlockType.questionnaire, key));
                Confirm();
            }
            else
            {
                snack_bar.Add("Failed to decrypt backup, answers are incorrect.", MudBlazor.Severity.Error);
            }
        }

        private void Confirm()
        {

            MudDialog.Close(DialogResult.Ok(true));

        }

        /// <summary>
        /// Reports a canceled result, which callers can tell apart from the Ok(true) of a
        /// successful recovery.
        /// </summary>
        private void Cancel() { MudDialog.Cancel(); }

        [Inject]
        private ISnackbar? snack_bar { get; set; }
    }
}
