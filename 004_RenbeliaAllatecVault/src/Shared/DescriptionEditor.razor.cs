/*
 * Displays an item's text description with an edit button, and switches in place to a text field
 * with Cancel and Save. The IsEditMode property drives both the render branch and the working
 * copy: entering edit mode copies the current description into edit_text, and leaving it discards
 * that copy. Save writes the copy back into the item, passes the item to the vault profile,
 * persists the application state and confirms with a snackbar before leaving edit mode.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared
{
    public class DescriptionEditor : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public VaultItem Item { get; set; } = null!;

        [Parameter]
        [EditorRequired]
        public VaultProfile Vault { get; set; } = null!;

        [Inject]
        private ISnackbar sb { get; set; } = null!;

        [Inject]
        private AppData ad { get; set; } = null!;

        private bool is_edit_mode_backing = false;
        /// <summary>
        /// The setter ignores a repeated value, so calling Edit while already editing does not
        /// overwrite text the user has typed; each real transition either reloads or clears
        /// edit_text.
        /// </summary>
        private bool IsEditMode
        {
            get => is_edit_mode_backing;
            set
            {
                if (value == is_edit_mode_backing) return;
                if (value)
                {
                    edit_text = Item.Description.TextDescription; // on edit enabled set text
                }
                else
                {
                    edit_text = null; // on edit disabled unset text
                }

                is_edit_mode_backing = value;
            }
        }

        /// <summary>
        /// Working copy shown in the text field; it is cleared on leaving edit mode, so the item
        /// itself changes only on Save.
        /// </summary>
        private string? edit_text;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // View mode renders the edit button here and falls through to the label and
            // description at the end of the method; edit mode returns early, so the read-only text
            // is hidden while editing.
            if (!IsEditMode)
            {
                builder.OpenComponent<MudIconButton>(0);
                builder.AddAttribute(1, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                builder.AddAttribute(2, "Color", Color.Info);
                builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Edit));
                builder.CloseComponent();
            }

            if (IsEditMode)
            {
                builder.OpenComponent<MudTextField<string>>(4);
                builder.AddAttribute(5, "Label", "Description");
                builder.AddAttribute(6, "Text", edit_text);
                // Each text change updates only the working copy; the EventCallback bound to this
                // component triggers a re-render afterwards.
                builder.AddAttribute(7, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_text = value));
                builder.CloseComponent();
                builder.AddMarkupContent(8, "\r\n    ");

                builder.OpenComponent<MudCardActions>(9);
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(11);
                    actions.AddAttribute(12, "Color", Color.Error);
                    actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    actions.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Cancel")));
                    actions.CloseComponent();
                    actions.AddMarkupContent(16, "\r\n        ");
                    actions.OpenComponent<MudSpacer>(17);
                    actions.CloseComponent();
                    actions.AddMarkupContent(18, "\r\n        ");
                    actions.OpenComponent<MudButton>(19);
                    actions.AddAttribute(20, "Color", Color.Primary);
                    actions.AddAttribute(21, "Variant", Variant.Filled);
                    actions.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Save")));
                    actions.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudText>(25);
            builder.AddAttribute(26, "Typo", Typo.caption);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, "Description")));
            builder.CloseComponent();
            builder.AddMarkupContent(29, "\r\n    ");
            builder.OpenComponent<MudText>(30);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, Item.Description.TextDescription)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Edit and Cancel only flip IsEditMode, whose setter handles the working text, then
        /// re-render to switch branches.
        /// </summary>
        public async Task Edit()
        {
            IsEditMode = true;
            await InvokeAsync(StateHasChanged);
        }

        public async Task Cancel()
        {
            IsEditMode = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The order matters: the copy is written into the item before UpdateItem hands it to the
        /// vault, SaveAll persists after that, and edit mode is left last because leaving it sets
        /// edit_text to null, which would otherwise be what got saved.
        /// </summary>
        public async Task Save()
        {
            Item.Description.TextDescription = edit_text;
            this.Vault.UpdateItem(Item);
            ad.State.SaveAll();
            sb.Add("Successfully updated item description.", Severity.Success);

            IsEditMode = false;
            await InvokeAsync(StateHasChanged);
        }
    }
}
