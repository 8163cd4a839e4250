/*
 * Shows a warning about resetting the keychain and asks for confirmation. Only the Confirm button
 * closes with Ok(true). The Cancel button and the inline change-password link both cancel the
 * dialog, so a caller sees a positive result only after an explicit confirmation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ResetKeychain_Dialog : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenElement(2, "div");
                // A column flex layout with a 10px gap spaces the warning, the explanation and the
                // alternative line.
                content.AddAttribute(3, "style", "display: flex; flex-direction: column; gap: 10px;");
                content.OpenComponent<MudText>(4);
                content.AddAttribute(5, "Color", Color.Warning);
                content.AddAttribute(6, "Typo", Typo.h6);
                // Added as markup rather than text, so the strong tag renders as bold instead of
                // being escaped.
                content.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(8, "<strong>WARNING: Read this first.</strong>")));
                content.CloseComponent();
                content.AddMarkupContent(9, "\r\n            ");
                content.OpenComponent<MudText>(10);
                content.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "This will remove all passwords you have stored, and should only be done if you have lost your keychain password. Restore points will be cleared as well.")));
                content.CloseComponent();
                content.AddMarkupContent(13, "\r\n            ");
                content.OpenComponent<MudText>(14);
                content.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(16, "To keep your keychain passwords and restore points, ");
                    text.OpenComponent<MudLink>(17);
                    // Nothing here navigates. The link cancels this dialog exactly like the Cancel
                    // button does.
                    text.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    text.AddAttribute(19, "ChildContent", (RenderFragment)(link => link.AddContent(20, "change your keychain password instead.")));
                    text.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.AddAttribute(21, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(22);
                actions.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(26, "\r\n        ");
                actions.OpenComponent<MudSpacer>(27);
                actions.CloseComponent();
                actions.AddMarkupContent(28, "\r\n        ");
                actions.OpenComponent<MudButton>(29);
                actions.AddAttribute(30, "Color", Color.Primary);
                // The only path that produces Ok(true).
                actions.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(32, "Variant", Variant.Filled);
                actions.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, "Confirm")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        private void Confirm()
        {

            MudDialog.Close(DialogResult.Ok(true));

        }

        /// <summary>
        /// Shared by the Cancel button and the inline link, and both produce the same canceled
        /// result.
        /// </summary>
        private void Cancel() { MudDialog.Cancel(); }
    }
}
