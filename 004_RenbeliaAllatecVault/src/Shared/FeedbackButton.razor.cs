/*
 * Renders a fixed-position feedback button near the top-right corner that leads to a feedback
 * form. When the settings allow online activity the form's address is opened directly; otherwise a
 * QR code dialog shows the same address as both its visible text and its encoded payload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Dialog;

namespace Renbelia.Allatec.Vault.Shared
{
    public class FeedbackButton : ComponentBase
    {
        private const string FEEDBACK_URL = "https://forms.example/feedback";

        [Inject]
        private IDialogService dialog_service { get; set; } = null!;

        [Inject]
        private AppData app_data { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Color", Color.Error);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Style", "padding-top: 15px; padding-bottom: 15px; position: fixed; top: 80px; right: 10px;");
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(6, "\r\n    Submit Feedback\r\n")));
            builder.CloseComponent();
        }

        /// <summary>
        /// The setting is read on every click, so a change to AllowOnlineActivity takes effect
        /// without re-rendering the button.
        /// </summary>
        private void OnClick()
        {
            if (app_data.State.Settings.AllowOnlineActivity)
            {
                Utils.OpenUrl(FEEDBACK_URL);
            }
            else
            {
                dialog_service.Show<QrCode_Dialog>("Offline Mode Link",
                new DialogParameters
                {
                    ["Text"] = FEEDBACK_URL,
                    ["Payload"] = FEEDBACK_URL
                });
            }
        }
    }
}
