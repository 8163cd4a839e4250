/*
 * Renders a large outlined icon button that leads to an external link. With online activity
 * allowed in the settings, a click opens Link directly; otherwise a QR code dialog displays URL as
 * readable text and encodes Link as the QR payload, so the shown text and the encoded target can
 * differ.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared
{
    public class IconButtonLink : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public string Icon { get; set; } = null!;

        [Parameter]
        [EditorRequired]
        public string Link { get; set; } = null!;

        /// <summary>
        /// Used only as the visible text in the offline dialog, never as the address that gets
        /// opened.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string URL { get; set; } = null!;

        [Parameter]
        public string Target { get; set; } = "_self";

        [Parameter]
        public string? Style { get; set; }

        [Inject]
        private IDialogService dialog_service { get; set; } = null!;

        [Inject]
        private AppData app_data { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(2, "Icon", Icon);
            builder.AddAttribute(3, "Color", Color.Primary);
            builder.AddAttribute(4, "Variant", Variant.Outlined);
            builder.AddAttribute(5, "Size", Size.Large);
            builder.AddAttribute(6, "Style", Style);
            builder.CloseComponent();
        }

        /// <summary>
        /// AllowOnlineActivity is read at click time; in offline mode nothing is opened from here
        /// and only the dialog is shown.
        /// </summary>
        private void OnClick()
        {
            if (app_data.State.Settings.AllowOnlineActivity)
            {
                Utils.OpenUrl(Link);
            }
            else
            {
                dialog_service.Show<QrCode_Dialog>("Offline Mode Link",
                new DialogParameters
                {
                    ["Text"] = URL,
                    ["Payload"] = Link
                });
            }
        }
    }
}
