/*
 * Shows a MudBlazor confirmation dialog that warns the user a folder's items will go to the trash
 * and shows how many there are. The count comes from ItemCount, and the dialog instance is
 * cascaded in by MudBlazor's dialog host. Cancel cancels that instance, while Remove closes it
 * with an Ok result carrying true, so the caller awaiting the dialog can tell the two apart.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;


namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ConfirmDeleteFolder_Dialog : ComponentBase
    {

        /// <summary>
        /// Cascaded by the dialog host when this component is shown as a dialog; Confirm and Cancel
        /// both call into it.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
        /// <summary>
        /// Rendered in bold inside the sentence, so a value of 3 reads "There are 3 item(s) in this
        /// folder."; it is 0 if the caller passes nothing.
        /// </summary>
        [Parameter] public int ItemCount { get; set; }
        /// <summary>
        /// The caller sees a non-canceled result whose data is true.
        /// </summary>
        void Confirm() => MudDialog.Close(DialogResult.Ok(true));
        void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match the same frames across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            // MudDialog takes its body and its button row as the named RenderFragment parameters
            // DialogContent and DialogActions.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(4, "Delete this folder? All items will be moved to the trash.")));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n        ");
                content.OpenComponent<MudText>(6);
                content.AddAttribute(7, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(8, "There are ");
                    text.OpenElement(9, "strong");
                    text.AddContent(10, ItemCount);
                    text.CloseElement();
                    text.AddContent(11, " item(s) in this folder.");
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(13);
                // Creating the callback with this as receiver makes the component re-render after
                // the handler runs.
                actions.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(17, "\r\n        ");
                // The spacer pushes the Remove button to the opposite end from Cancel.
                actions.OpenComponent<MudSpacer>(18);
                actions.CloseComponent();
                actions.AddMarkupContent(19, "\r\n        ");
                actions.OpenComponent<MudButton>(20);
                actions.AddAttribute(21, "Color", Color.Primary);
                actions.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(23, "Variant", Variant.Filled);
                actions.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Remove")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
