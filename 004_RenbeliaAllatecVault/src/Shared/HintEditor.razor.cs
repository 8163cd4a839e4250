/*
 * Edits an item's password hint inside an animated ExpandDiv that grows from 1px to 100px over
 * 0.25s. Nothing in this component opens the panel: whoever holds a reference calls Open, which
 * loads the stored hint into a working copy and expands the panel. Cancel drops the copy and
 * collapses; Save writes the copy into the item, persists the whole application state, shows a
 * snackbar and collapses.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared
{
    public class HintEditor : ComponentBase
    {
        /// <summary>
        /// Filled by the reference capture during the first render, so Open, Cancel and Save must
        /// not run before this component has rendered.
        /// </summary>
        private ExpandDiv expand_div = null!;
        private string? edit_text;

        [Parameter]
        [EditorRequired]
        public VaultItem Item { get; set; } = null!;

        [Inject]
        private ISnackbar snack_bar { get; set; } = null!;

        [Inject]
        private AppData app_data { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandDiv>(0);
            builder.AddAttribute(1, "ClosedHeight", "1px");
            builder.AddAttribute(2, "OpenHeight", "100px");
            builder.AddAttribute(3, "AnimationTime", "0.25s");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudTextField<string>>(5);
                content.AddAttribute(6, "Text", edit_text);
                content.AddAttribute(7, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_text = value));
                content.CloseComponent();
                content.AddMarkupContent(8, "\r\n    ");

                content.OpenComponent<MudCardActions>(9);
                content.AddAttribute(10, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudButton>(11);
                    actions.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    actions.AddAttribute(13, "Color", Color.Error);
                    actions.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Cancel")));
                    actions.CloseComponent();
                    actions.AddMarkupContent(16, "\r\n        ");
                    actions.OpenComponent<MudSpacer>(17);
                    actions.CloseComponent();
                    actions.AddMarkupContent(18, "\r\n        ");
                    actions.OpenComponent<MudButton>(19);
                    actions.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    actions.AddAttribute(21, "Color", Color.Primary);
                    actions.AddAttribute(22, "Variant", Variant.Filled);
                    actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Save")));
                    actions.CloseComponent();
                }));
                content.CloseComponent();
            }));
            // Captures the created ExpandDiv instance so the methods below can call Open and Close
            // on it.
            builder.AddComponentReferenceCapture(25, value => expand_div = (ExpandDiv)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// The hint is copied before expanding, and the re-render afterwards pushes that copy into
        /// the text field.
        /// </summary>
        public async Task Open()
        {
            edit_text = Item.Description.PasswordHint;
            await expand_div.Open();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Discarding the copy means the next Open reloads the stored hint rather than showing
        /// abandoned edits.
        /// </summary>
        public async Task Cancel()
        {
            edit_text = null;
            await expand_div.Close();
        }

        /// <summary>
        /// The hint is written into the item before SaveAll so the persisted state includes it; the
        /// panel collapses only after the success message is queued.
        /// </summary>
        public async Task Save()
        {
            Item.Description.PasswordHint = edit_text;
            app_data.State.SaveAll();
            snack_bar.Add("Updated password hint.", Severity.Success);
            await expand_div.Close();
        }
    }
}
