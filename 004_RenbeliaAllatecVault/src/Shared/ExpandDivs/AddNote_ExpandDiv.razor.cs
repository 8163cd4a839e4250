/*
 * Renders a collapsible panel for adding a note: a title field and an editable VaultNoteView on
 * the second slide of a MudCarousel inside an ExpandDiv. The view's OnEditCancel and OnEditCommit
 * callbacks are wired to Close and Submit, and this panel adds no buttons of its own. Submit
 * rejects an empty title or note with a snack-bar message. Otherwise it wraps both in NewNoteArgs
 * and shows SaveAccount_Dialog, and a confirmed save notifies the parent and closes the panel.
 */
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Vault;

namespace Renbelia.Allatec.Vault.Shared.ExpandDivs
{
    public class AddNote_ExpandDiv : ComponentBase
    {
        private ExpandDiv div;

        [Parameter]
        public EventCallback OnItemAdd { get; set; }
        public async Task ItemAdd()
        {
            await OnItemAdd.InvokeAsync();
            await Close();
        }

        [Inject]
        private ISnackbar snack_bar { get; set; }

        [Inject]
        private IDialogService dialog { get; set; }

        private MudCarousel<object> outer_carousel;

        private VaultNoteView view;

        private string title = "My Note";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandDiv>(0);
            builder.AddAttribute(1, "ClosedHeight", "1px");
            // Matches the 350px carousel height set below; change the two together.
            builder.AddAttribute(2, "OpenHeight", "350px");
            builder.AddAttribute(3, "AnimationTime", "0.25s");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(div_builder =>
            {
                div_builder.OpenComponent<MudCarousel<object>>(5);
                div_builder.AddAttribute(6, "Style", "width: 100%; height: 350px;");
                div_builder.AddAttribute(7, "ShowBullets", false);
                div_builder.AddAttribute(8, "ShowArrows", false);
                div_builder.AddAttribute(9, "AutoCycle", false);
                div_builder.AddAttribute(10, "ChildContent", (RenderFragment)(carousel_builder =>
                {
                    carousel_builder.OpenComponent<MudCarouselItem>(11);
                    carousel_builder.CloseComponent();
                    carousel_builder.OpenComponent<MudCarouselItem>(13);
                    carousel_builder.AddAttribute(14, "ChildContent", (RenderFragment)(item_builder =>
                    {
                        item_builder.OpenComponent<MudTextField<string>>(15);
                        item_builder.AddAttribute(16, "Label", "Title");
                        item_builder.AddAttribute(17, "Text", title);
                        item_builder.AddAttribute(18, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => { title = value; }));
                        item_builder.CloseComponent();

                        item_builder.OpenComponent<VaultNoteView>(20);
                        item_builder.AddAttribute(21, "IsEditMode", true);
                        // An empty string is passed on every render, so the note text lives inside
                        // the view, and ClearEdit resets it through view.ClearEdit.
                        item_builder.AddAttribute(22, "Note", "");
                        // The view's own cancel action collapses and resets this panel in the same
                        // way as Close does from a parent.
                        item_builder.AddAttribute(23, "OnEditCancel", EventCallback.Factory.Create(this, Close));
                        item_builder.AddAttribute(24, "OnEditCommit", EventCallback.Factory.Create<string>(this, Submit));
                        item_builder.AddComponentReferenceCapture(25, value => view = (VaultNoteView)value);
                        item_builder.CloseComponent();
                    }));
                    carousel_builder.CloseComponent();
                }));
                div_builder.AddComponentReferenceCapture(26, value => outer_carousel = (MudCarousel<object>)value);
                div_builder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(27, value => div = (ExpandDiv)value);
            builder.CloseComponent();
        }

        public async Task Open()
        {
            outer_carousel.MoveTo(1);
            await div.Open();
        }
        public async Task Close()
        {
            outer_carousel?.MoveTo(0);
            // ClearEdit runs after the collapse and restores "My Note". The null is never seen by
            // Submit.
            title = null;
            await div.Close();
            ClearEdit();
        }

        public async Task Submit(string note)
        {
            // The checks run before any dialog appears and leave the panel open. For example, a
            // title of "" shows "Title cannot be empty." and returns, and a note is checked only
            // once the title passes.
            if (string.IsNullOrEmpty(title))
            {
                snack_bar.Add("Title cannot be empty.", Severity.Error);
                return;
            }
            if (string.IsNullOrEmpty(note))
            {
                snack_bar.Add("Note cannot be empty.", Severity.Error);
                return;
            }

            // The title goes into the constructor and is also set as Name. Both end up holding the
            // same value.
            var node = new NewNoteArgs(title, note);
            node.Name = title;
            var dialog = await this.dialog.Show<SaveAccount_Dialog>("Add Note to Vault", new DialogParameters()
            {
                ["NewAccount"] = node
            }).Result;

            // After a save, ItemAdd closes the panel, and ClearEdit then runs a second time; a
            // cancelled dialog keeps what was typed.
            if (!dialog.Canceled)
            {
                await ItemAdd();
                ClearEdit();
            }
        }

        private void ClearEdit()
        {
            // The note text has no field here, so clearing the view is the only way to empty it.
            // Before the first render, view is null and only the title resets.
            title = "My Note";
            view?.ClearEdit();
        }
    }
}
