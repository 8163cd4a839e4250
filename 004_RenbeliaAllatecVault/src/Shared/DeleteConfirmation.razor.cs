/*
 * Shows a modal confirmation card over a darkened overlay and reports the user's choice through
 * two callbacks. A parent calls one of the Show overloads, which fills the header, body and
 * optional preview text and sets the visible flag; the render tree reads those fields each time it
 * renders. Clicking Cancel or Confirm starts OnCancel or OnConfirm and then hides the overlay, so
 * the buttons disappear until the next Show.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Renbelia.Allatec.Vault.Shared
{
    public class DeleteConfirmation : ComponentBase
    {
        /// <summary>
        /// Started by the Confirm button just before the overlay is hidden.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public EventCallback OnConfirm { get; set; }

        /// <summary>
        /// Optional; when it is unset, Cancel still hides the overlay and the empty callback does
        /// nothing.
        /// </summary>
        [Parameter]
        public EventCallback OnCancel { get; set; }

        /// <summary>
        /// Fallbacks used by both Show overloads when a text is not given; the preview falls back
        /// to null, which the render tree treats as no preview at all.
        /// </summary>
        private const string DEFAULT_HEADER = "Delete";
        private const string DEFAULT_CONTENT = "Are you sure?";
        private const string DEFAULT_PREVIEW = null;

        /// <summary>
        /// Bound to the overlay's Visible attribute; the Show overloads set it true and Hide sets
        /// it false.
        /// </summary>
        private bool visible;
        private string? header_text;
        private string? content_text;
        private string? preview_text;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so Blazor's diff can match elements
            // between renders; they must stay constant literals rather than computed values.
            builder.OpenComponent<MudOverlay>(0);
            builder.AddAttribute(1, "Visible", visible);
            builder.AddAttribute(2, "DarkBackground", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudCard>(4);
                overlay.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(6);
                    card.AddAttribute(7, "CardHeaderAvatar", (RenderFragment)(avatar =>
                    {
                        avatar.OpenComponent<MudIcon>(8);
                        avatar.AddAttribute(9, "Icon", "<path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                        avatar.AddAttribute(10, "Size", Size.Large);
                        avatar.AddAttribute(11, "Color", Color.Warning);
                        avatar.CloseComponent();
                    }));
                    card.AddAttribute(12, "CardHeaderContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudText>(13);
                        header.AddAttribute(14, "Typo", Typo.h5);
                        header.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, header_text)));
                        header.CloseComponent();
                    }));
                    card.CloseComponent();
                    card.AddMarkupContent(17, "\r\n        ");

                    card.OpenComponent<MudCardContent>(18);
                    card.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudText>(20);
                        content.AddAttribute(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, content_text)));
                        content.CloseComponent();

                        // A null or empty preview skips both the spacer and the caption lines.
                        if (!string.IsNullOrEmpty(preview_text))
                        {
                            content.AddMarkupContent(23, "<div style=\"height: 10px;\"></div>");
                            // Each newline-separated line becomes its own block caption, so a
                            // preview of "a\nb" renders two lines; every iteration reuses
                            // sequences 24 to 28, and the diff pairs the lines by their order.
                            foreach (string line in preview_text.Split('\n'))
                            {
                                content.OpenComponent<MudText>(24);
                                content.AddAttribute(25, "Typo", Typo.caption);
                                content.AddAttribute(26, "Style", "display: block;");
                                content.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, line)));
                                content.CloseComponent();
                            }
                        }
                    }));
                    card.CloseComponent();
                    card.AddMarkupContent(29, "\r\n        ");

                    card.OpenComponent<MudCardActions>(30);
                    card.AddAttribute(31, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudButton>(32);
                        actions.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButton));
                        actions.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, "Cancel")));
                        actions.CloseComponent();
                        actions.AddMarkupContent(36, "\r\n            ");
                        actions.OpenComponent<MudSpacer>(37);
                        actions.CloseComponent();
                        actions.AddMarkupContent(38, "\r\n            ");
                        actions.OpenComponent<MudButton>(39);
                        actions.AddAttribute(40, "Color", Color.Primary);
                        actions.AddAttribute(41, "Variant", Variant.Filled);
                        actions.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmButton));
                        actions.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, "Confirm")));
                        actions.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Resets all three texts to their defaults, so a preview left over from an earlier call is
        /// cleared; a plain Show() call binds here rather than to the overload with optional
        /// parameters.
        /// </summary>
        public void Show()
        {
            header_text = DEFAULT_HEADER;
            content_text = DEFAULT_CONTENT;
            preview_text = DEFAULT_PREVIEW;

            visible = true;
            // InvokeAsync dispatches the re-render onto the renderer's context, so Show can be
            // called from a parent's handler or from outside it.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Any null argument falls back to its default; for example Show(content_text: "Remove
        /// key?") keeps the header "Delete" and shows no preview.
        /// </summary>
        public void Show(string? header_text = null, string? content_text = null, string? preview_text = null)
        {
            this.header_text = header_text ?? DEFAULT_HEADER;
            this.content_text = content_text ?? DEFAULT_CONTENT;
            this.preview_text = preview_text ?? null;

            visible = true;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only the two button handlers call this, so the overlay closes only after the user makes
        /// a choice.
        /// </summary>
        private void Hide()
        {
            visible = false;
            InvokeAsync(StateHasChanged);
        }

        private void ConfirmButton()
        {
            this.OnConfirm.InvokeAsync();
            Hide();
        }

        private void CancelButton()
        {
            this.OnCancel.InvokeAsync();
            Hide();
        }
    }
}
