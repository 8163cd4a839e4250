/*
 * Opens Href directly when the settings allow online activity, and otherwise shows it in a QR code
 * dialog. Show lets a parent trigger the same action as a click.
 */
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class OfflineModeLink : ComponentBase {

        #region Parameters
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public string Href { get; set; }
        [Parameter]
        public string Description { get; set; }
        [Parameter]
        public string Style { get; set; }
        #endregion


        #region Routines
        public void Show() {
            OnClick();
        }
        void OnClick() {
            if (ad.State.Settings.AllowOnlineActivity) {
                Utils.OpenUrl(Href);
            } else {
                // With online activity off, Href is passed as the dialog's Text. Description
                // replaces Href as the Payload only when it is non-null, so an empty Description
                // is still used.
                dialog.Show<QrCode_Dialog>("Offline Mode URL", new DialogParameters() {
                    ["Text"] = Href,
                    ["Payload"] = Description ?? Href
                });
            }
        }
        #endregion



        #region Injects
        [Inject]
        AppData ad { get; set; }
        [Inject]
        IDialogService dialog { get; set; }
        #endregion
    }
}
