/*
 * Renders a MudBlazor dialog asking the user to confirm an import, showing in bold how many vault
 * items the passed ImportSummary holds. Cancel cancels the cascaded dialog instance. Import closes
 * it with an Ok result carrying true, which the awaiting caller reads to decide whether to go
 * ahead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Utility;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ConfirmImport_Dialog : ComponentBase
    {
        /// <summary>
        /// Supplied by the dialog host; Confirm and Cancel both depend on it.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
        /// <summary>
        /// This must be set before the first render, because BuildRenderTree reads
        /// Import.Items.Count on every render with no null check.
        /// </summary>
        [Parameter] public ImportSummary Import { get; set; }
        /// <summary>
        /// A true payload marks a confirmed import, and a canceled result marks a declined one.
        /// </summary>
        void Confirm() => MudDialog.Close(DialogResult.Ok(true));
        void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(4, "Import the following?")));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n        ");
                content.OpenComponent<MudText>(6);
                content.AddAttribute(7, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(8, "strong");
                    // Only the count is shown, so an import of 12 items renders "12 vault items."
                    // without listing them.
                    text.AddContent(9, Import.Items.Count);
                    text.CloseElement();
                    text.AddContent(10, " vault items.");
                }));
                content.CloseComponent();
            }));
            // Buttons go in MudDialog's DialogActions slot so they sit in the dialog's action bar
            // and not in the body.
            builder.AddAttribute(11, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(12);
                actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(16, "\r\n        ");
                // The spacer separates Cancel on one side from the primary Import button on the
                // other.
                actions.OpenComponent<MudSpacer>(17);
                actions.CloseComponent();
                actions.AddMarkupContent(18, "\r\n        ");
                actions.OpenComponent<MudButton>(19);
                actions.AddAttribute(20, "Color", Color.Primary);
                actions.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(22, "Variant", Variant.Filled);
                actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Import")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
