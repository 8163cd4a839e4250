/*
 * Renders a modal dialog that shows a fixed beta-software warning and closes itself with a
 * positive result when the user presses its single Acknowledge button. The render tree is built by
 * hand. An outer MudDialog receives two fragments. DialogContent holds a heading and a read-only
 * multi-line text box with the warning text. DialogActions holds a spacer and the button, whose
 * click runs Acknowledge against the cascaded dialog instance.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class BetaWarning_Dialog : ComponentBase
    {
        /// <summary>
        /// The enclosing dialog host supplies this through a cascading value; the caller does not
        /// set it. If the component is rendered outside a dialog it stays null, so Acknowledge
        /// depends on the component being shown as a dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed literals so Blazor's diffing can match frames
            // between renders; each must stay unique and in source order within the method.
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content_builder =>
            {
                content_builder.OpenElement(2, "div");
                content_builder.AddAttribute(3, "style", "padding: 16px 0px;");
                content_builder.OpenComponent<MudText>(4);
                content_builder.AddAttribute(5, "Typo", Typo.h6);
                content_builder.AddAttribute(6, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(7, "Beta Software Warning")));
                content_builder.CloseComponent();
                content_builder.CloseElement();
                content_builder.AddMarkupContent(8, "\r\n\r\n        ");
                content_builder.OpenComponent<MudTextField<string>>(9);
                content_builder.AddAttribute(10, "Label", "Beta Software Warning");
                content_builder.AddAttribute(11, "Variant", Variant.Outlined);
                content_builder.AddAttribute(12, "Style", "width: 500px; max-width: 100%;");
                // Twelve lines with ReadOnly set shows the whole warning as a block the user can
                // read but not edit.
                content_builder.AddAttribute(13, "Lines", 12);
                content_builder.AddAttribute(14, "ReadOnly", true);
                content_builder.AddAttribute(15, "Text", "***WARNING - BETA SOFTWARE***\n\nThis is a prototype version of the Allatec Vault: Banano Edition software and potentially contains multiple bugs and security risks. DO NOT use this software for any active crypto addresses or private keys except for testing purposes only. As best practice, treat all private keys generated and stored by this program as if they were made publicly available on the internet. Do not store any significant amounts of personal funds in these public addresses and accounts.\n\n***WARNING - BETA SOFTWARE***");
                content_builder.CloseComponent();
            }));
            builder.AddAttribute(16, "DialogActions", (RenderFragment)(actions_builder =>
            {
                // The spacer pushes the Acknowledge button to the far end of the actions row.
                actions_builder.OpenComponent<MudSpacer>(17);
                actions_builder.CloseComponent();
                actions_builder.AddMarkupContent(18, "\r\n        ");
                actions_builder.OpenComponent<MudButton>(19);
                actions_builder.AddAttribute(20, "Color", Color.Primary);
                // Creating the callback with this as receiver makes Blazor re-render the component
                // after the click.
                actions_builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Acknowledge)));
                actions_builder.AddAttribute(22, "Variant", Variant.Filled);
                actions_builder.AddAttribute(23, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(24, "Acknowledge")));
                actions_builder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void Acknowledge()
        {
            // Ok(true) is the only result this dialog's own button produces, so a caller awaiting
            // it can treat true as acknowledged.
            MudDialog.Close(DialogResult.Ok(true));
        }
    }
}
