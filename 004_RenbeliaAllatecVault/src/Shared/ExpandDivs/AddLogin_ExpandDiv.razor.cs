/*
 * Renders a collapsible panel for adding a login to the vault. The panel is an ExpandDiv around a
 * two-slide MudCarousel, and the second slide holds a title field, an editable VaultLoginView and
 * Cancel and Save buttons. Open moves to the form slide and expands the panel. Close moves back to
 * the empty slide, collapses the panel and resets the title and login. Save asks the view to
 * commit, the view's OnEditCommit callback runs Submit, and only a confirmed SaveAccount_Dialog
 * notifies the parent and closes the panel.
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
    public class AddLogin_ExpandDiv : ComponentBase
    {
        /// <summary>
        /// Captured at the end of BuildRenderTree. Open and Close call it without a null check, so
        /// the component must have rendered once before either is called.
        /// </summary>
        private ExpandDiv div;

        [Parameter]
        public EventCallback OnItemAdd { get; set; }
        /// <summary>
        /// Notifies the parent first and then collapses and resets the panel. If no OnItemAdd is
        /// bound, the invoke finishes without doing anything and only the close happens.
        /// </summary>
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

        private VaultLoginView view;

        private string title = "My Login";
        private NewLoginArgs login = new NewLoginArgs();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Blazor's diff matches frames across renders by these constant sequence numbers. Each
            // one must stay unique within this method; gaps such as 12 or 19 do no harm.
            builder.OpenComponent<ExpandDiv>(0);
            builder.AddAttribute(1, "ClosedHeight", "1px");
            // The carousel below is also set to 320px. The two values are separate strings, so
            // changing one means changing the other.
            builder.AddAttribute(2, "OpenHeight", "320px");
            builder.AddAttribute(3, "AnimationTime", "0.25s");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(div_builder =>
            {
                div_builder.OpenComponent<MudCarousel<object>>(5);
                div_builder.AddAttribute(6, "Style", "width: 100%; height: 320px;");
                div_builder.AddAttribute(7, "ShowBullets", false);
                div_builder.AddAttribute(8, "ShowArrows", false);
                div_builder.AddAttribute(9, "AutoCycle", false);
                div_builder.AddAttribute(10, "ChildContent", (RenderFragment)(carousel_builder =>
                {
                    // Slide 0 is left empty. Close moves to it so the collapsed panel holds no
                    // form, and Open moves to slide 1.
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

                        item_builder.OpenComponent<VaultLoginView>(20);
                        item_builder.AddAttribute(21, "Login", login);
                        item_builder.AddAttribute(22, "IsEditMode", true);
                        item_builder.AddAttribute(23, "HideButtons", true);
                        item_builder.AddAttribute(24, "OnEditCommit", EventCallback.Factory.Create<NewLoginArgs>(this, Submit));
                        item_builder.AddComponentReferenceCapture(25, value => view = (VaultLoginView)value);
                        item_builder.CloseComponent();

                        item_builder.OpenComponent<MudCardActions>(27);
                        item_builder.AddAttribute(28, "ChildContent", (RenderFragment)(actions_builder =>
                        {
                            actions_builder.OpenComponent<MudButton>(29);
                            actions_builder.AddAttribute(30, "Color", Color.Error);
                            actions_builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                            actions_builder.AddAttribute(32, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(33, "Cancel")));
                            actions_builder.CloseComponent();

                            actions_builder.OpenComponent<MudSpacer>(35);
                            actions_builder.CloseComponent();

                            actions_builder.OpenComponent<MudButton>(37);
                            actions_builder.AddAttribute(38, "Color", Color.Primary);
                            actions_builder.AddAttribute(39, "Variant", Variant.Filled);
                            // Save does not call Submit itself. TrySubmit asks the view to commit,
                            // and Submit runs only when the view raises OnEditCommit.
                            actions_builder.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TrySubmit));
                            actions_builder.AddAttribute(41, "ChildContent", (RenderFragment)(text_builder => text_builder.AddContent(42, "Save")));
                            actions_builder.CloseComponent();
                        }));
                        item_builder.CloseComponent();
                    }));
                    carousel_builder.CloseComponent();
                }));
                div_builder.AddComponentReferenceCapture(43, value => outer_carousel = (MudCarousel<object>)value);
                div_builder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(44, value => div = (ExpandDiv)value);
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
            // The title is nulled and the login replaced here. ClearEdit then runs after the
            // collapse, puts the default title back and clears the new login.
            title = null;
            login = new NewLoginArgs();
            await div.Close();
            ClearEdit();
        }

        public async Task TrySubmit()
        {
            await view.TryCommit();
        }

        public async Task Submit(NewLoginArgs login)
        {
            // The parameter hides the login field. It is the object the view committed, and it
            // takes the current title as its Name.
            login.Name = title;

            // this.dialog refers to the injected service because the local variable reuses its
            // name. Result completes only when the dialog closes, so Submit waits for the user's
            // choice.
            var dialog = await this.dialog.Show<SaveAccount_Dialog>("Add Login to Vault", new DialogParameters()
            {
                ["NewAccount"] = login
            }).Result;

            // A saved item closes the panel through ItemAdd, and ClearEdit then runs a second
            // time; a cancelled dialog keeps the panel open with its fields.
            if (!dialog.Canceled)
            {
                await ItemAdd();
                ClearEdit();
            }
        }

        /// <summary>
        /// Runs from Close and again after a confirmed save. The view is null-checked because it
        /// may not have been captured yet.
        /// </summary>
        private void ClearEdit()
        {
            title = "My Login";
            login.Clear();
            view?.ClearEdit();
        }
    }
}
