/*
 * Code-behind for a data-point card with a header, a value and an optional Link. A click opens the
 * link when online activity is allowed. Otherwise it shows the link in a QR code dialog titled
 * "Offline Mode Link".
 */
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Cards
{
    public partial class DataPointCard
    {

        [Parameter] [EditorRequired] public string HeaderText { get; set; }

        [Parameter] [EditorRequired] public string ValueText { get; set; }

        [Parameter] public bool OpenInBrowser { get; set; } = false;


        [Parameter] public string Style { get; set; }

        [Parameter] public string Link { get; set; }

        [Parameter] public Typo Typo { get; set; } = Typo.h4;

        [Parameter] public string Target { get; set; } = "_self";

        [Parameter] public string ImgSrc { get; set; }

        [Parameter] public string InnerDivPadding { get; set; } = "10px";

        private void OnClick()
        {

            // The check runs on every click rather than once at render, so it follows the current
            // settings.
            if (app_data.State.Settings.AllowOnlineActivity)
            {

                Utils.OpenUrl(Link);
            }
            else
            {
                // The same link string fills both the visible Text and the encoded Payload of the
                // dialog.
                dialog_service.Show<QrCode_Dialog>("Offline Mode Link", new DialogParameters { { "Text", Link }, { "Payload", Link } });
            }


        }


        [Inject] private IDialogService dialog_service { get; set; }


        [Inject] private AppData app_data { get; set; }

    }
}
