/*
 * Code-behind for a card that shows a header and a value and reacts to clicks on its Link. Parent
 * markup supplies the parameters. The dialog service and the shared app data are injected. On each
 * click, the app's online-activity setting decides whether the link is opened directly or shown in
 * a QR code dialog.
 */
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Cards
{
    public partial class DashboardCard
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

        [Inject] private MudTheme Theme { get; set; }

        private void OnClick()
        {

            // The setting is read at click time, so a settings change applies to cards that are
            // already on screen.
            if (app_data.State.Settings.AllowOnlineActivity)
            {

                Utils.OpenUrl(Link);
            }
            else
            {
                // Link is passed as both Text and Payload, so the dialog shows and encodes the
                // same string.
                dialog_service.Show<QrCode_Dialog>("Offline Mode Link", new DialogParameters { { "Text", Link }, { "Payload", Link } });
            }




        }


        [Inject] private IDialogService dialog_service { get; set; }


        [Inject] private AppData app_data { get; set; }

    }
}
