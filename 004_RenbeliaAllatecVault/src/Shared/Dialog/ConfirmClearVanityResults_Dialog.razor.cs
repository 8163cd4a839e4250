/*
 * Renders a confirmation dialog for clearing vanity search results and reports the user's choice
 * through the cascaded dialog instance. The ForSelected flag decides the message wording. Confirm
 * closes with an Ok(true) result and Cancel cancels the dialog, so a caller awaiting the dialog
 * result can tell the two apart by whether it was canceled.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ConfirmClearVanityResults_Dialog : ComponentBase
    {
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Set by whoever opens the dialog. True words the prompt for removing only the selected
        /// results; false, the default, words it for clearing every result. The flag changes only
        /// the text, not what Confirm returns.
        /// </summary>
        [Parameter]
        public bool ForSelected { get; set; } = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content_builder =>
            {
                // Each branch uses its own sequence numbers, so the diff treats the two texts as
                // different frames when ForSelected flips between renders.
                if (ForSelected)
                {
                    content_builder.OpenComponent<MudText>(2);
                    content_builder.AddAttribute(3, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(4, "This will remove the selected results from this search.")));
                    content_builder.CloseComponent();
                }
                else
                {
                    content_builder.OpenComponent<MudText>(5);
                    content_builder.AddAttribute(6, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(7, "This will clear all results for this search.")));
                    content_builder.CloseComponent();
                }
            }));
            builder.AddAttribute(8, "DialogActions", (RenderFragment)(actions_builder =>
            {
                actions_builder.OpenComponent<MudButton>(9);
                actions_builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                actions_builder.AddAttribute(11, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(12, "Cancel")));
                actions_builder.CloseComponent();
                actions_builder.AddMarkupContent(13, "\r\n        ");
                // The spacer between the two buttons places Cancel at the start of the row and
                // Confirm at the end.
                actions_builder.OpenComponent<MudSpacer>(14);
                actions_builder.CloseComponent();
                actions_builder.AddMarkupContent(15, "\r\n        ");
                actions_builder.OpenComponent<MudButton>(16);
                actions_builder.AddAttribute(17, "Color", Color.Primary);
                actions_builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Confirm)));
                actions_builder.AddAttribute(19, "Variant", Variant.Filled);
                actions_builder.AddAttribute(20, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(21, "Confirm")));
                actions_builder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void Confirm()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }
        private void Cancel()
        {
            // The caller sees a canceled result here rather than an Ok value, which is how it
            // tells a refusal from Confirm's Ok(true).
            MudDialog.Cancel();
        }
    }
}
