/*
 * Shows a caption and a QR code in a MudBlazor dialog that a single button closes. The caller
 * supplies Payload, which QrCodeDisplay encodes at full width, and an optional Text shown above
 * it. The cascaded dialog instance is what the Close button ends.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Utility;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class QrCode_Dialog : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match each frame across
            // renders. Keep them unique and increasing when adding content.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                // When Text is null this adds empty content, so the caption can be left out.
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, Text)));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n        <div style=\"height: 10px;\"></div>\r\n        ");
                content.OpenComponent<QrCodeDisplay>(6);
                content.AddAttribute(7, "Payload", Payload);
                content.AddAttribute(8, "Style", "width: 100%;");
                content.CloseComponent();
            }));
            builder.AddAttribute(9, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudSpacer>(10);
                actions.CloseComponent();
                actions.AddMarkupContent(11, "\r\n        ");
                actions.OpenComponent<MudButton>(12);
                actions.AddAttribute(13, "Color", Color.Primary);
                actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                actions.AddAttribute(15, "Variant", Variant.Filled);
                actions.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, "Close")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        [Parameter]
        [EditorRequired]
        public string Payload { get; set; }

        [Parameter]
        public string Text { get; set; }

        private void Close()
        {
            // Closes the dialog without passing a result value. This is the dialog's only action.
            MudDialog.Close();
        }
    }
}
