/*
 * Renders a collapsible panel for adding a questionnaire. An ExpandDiv wraps a MudCarousel whose
 * second slide holds a title field, an editable VaultQuestionnaireView with its buttons hidden,
 * and Cancel and Save buttons. Open shows the form slide and expands the panel. Save calls
 * TrySubmit, and the view's OnEditCommit callback runs Submit, which names the questionnaire and
 * shows SaveAccount_Dialog. A confirmed dialog notifies the parent through OnItemAdd, and the
 * close that follows restores the title, replaces the questionnaire and clears the view.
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
    public class AddQuestionnaire_ExpandDiv : ComponentBase
    {
        private ExpandDiv div;

        [Parameter]
        public EventCallback OnItemAdd { get; set; }
        /// <summary>
        /// The parent hears about the new item before the panel collapses. An unbound OnItemAdd
        /// does nothing, and the close still runs.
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

        private VaultQuestionnaireView view;

        private string title = "My Questionnaire";
        /// <summary>
        /// Passed to the view as its Questionnaire parameter. Close swaps it for a new instance,
        /// which reaches the view on the next render.
        /// </summary>
        private NewQuestionnaireArgs questionnaire = new NewQuestionnaireArgs();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExpandDiv>(0);
            builder.AddAttribute(1, "ClosedHeight", "1px");
            // The carousel below uses the same 360px, and the two strings must be kept equal by
            // hand.
            builder.AddAttribute(2, "OpenHeight", "360px");
            builder.AddAttribute(3, "AnimationTime", "0.25s");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(div_builder =>
            {
                div_builder.OpenComponent<MudCarousel<object>>(5);
                div_builder.AddAttribute(6, "Style", "width: 100%; height: 360px;");
                div_builder.AddAttribute(7, "ShowBullets", false);
                div_builder.AddAttribute(8, "ShowArrows", false);
                div_builder.AddAttribute(9, "AutoCycle", false);
                div_builder.AddAttribute(10, "ChildContent", (RenderFragment)(carousel_builder =>
                {
                    // Slide 0 is empty; Close shows it while the panel is collapsed and Open
                    // switches to slide 1.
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

                        item_builder.OpenComponent<VaultQuestionnaireView>(20);
                        item_builder.AddAttribute(21, "Questionnaire", questionnaire);
                        item_builder.AddAttribute(22, "IsEditMode", true);
                        // The view's own buttons are hidden, so the MudCardActions below supply
                        // Cancel and Save for it.
                        item_builder.AddAttribute(23, "HideButtons", true);
                        item_builder.AddAttribute(24, "OnEditCommit", EventCallback.Factory.Create<NewQuestionnaireArgs>(this, Submit));
                        item_builder.AddComponentReferenceCapture(25, value => view = (VaultQuestionnaireView)value);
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
                            // Save goes through the view rather than straight to Submit. Submit
                            // runs only when the view raises OnEditCommit.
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
            // The carousel reference is used directly, so Open needs a completed render.
            outer_carousel.MoveTo(1);
            await div.Open();
        }

        public async Task Close()
        {
            outer_carousel?.MoveTo(0);
            // The title goes back to its default, as the other panels' ClearEdit does.
            title = "My Questionnaire";
            // The object the view was editing is dropped here, and ClearEdit then clears the new
            // one.
            questionnaire = new NewQuestionnaireArgs();
            await div.Close();
            ClearEdit();
        }
        public async Task TrySubmit()
        {
            // Submit runs only if the view raises OnEditCommit.
            await view.TryCommit();
        }

        public async Task Submit(NewQuestionnaireArgs questionnaire)
        {
            // The parameter hides the questionnaire field. It is the committed object, and the
            // panel's title becomes its Name.
            questionnaire.Name = title;

            // this.dialog refers to the injected service because the local variable takes its
            // name. Awaiting Result holds Submit until the user closes the dialog.
            var dialog = await this.dialog.Show<SaveAccount_Dialog>("Add Questionnaire to Vault", new DialogParameters()
            {
                ["NewAccount"] = questionnaire
            }).Result;

            // A saved item closes the panel through ItemAdd; a cancelled dialog leaves the panel
            // open with its answers.
            if (!dialog.Canceled)
            {
                await ItemAdd();
                // Close has already run ClearEdit inside ItemAdd, so this call clears the fresh
                // questionnaire and the view a second time.
                ClearEdit();
            }
        }

        /// <summary>
        /// The title is left alone here; only Close resets it. The view is called directly, so
        /// ClearEdit needs a render to have captured it.
        /// </summary>
        private void ClearEdit()
        {
            questionnaire?.Clear();
            view.ClearEdit();
        }
    }
}
