/*
 * Shows an info panel inside an ExpandDiv. Dismissing it records SaveTag in the launcher settings
 * and collapses the panel.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class InfoHelper : ComponentBase {

        #region Members
        ExpandDiv div;
        #endregion


        #region Parameters
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter][EditorRequired]
        public string SaveTag { get; set; }
        [Parameter]
        public string Header { get; set; }
        #endregion


        #region Routines
        async Task Dismiss() {
            // The tag is added and the settings saved only on the first dismissal, so repeated
            // dismissals add no duplicate to InfosShown and skip the save.
            if(!ad.State.Settings.InfosShown.Contains(SaveTag)) {
                ad.State.Settings.InfosShown.Add(SaveTag);
                ad.State.SaveLauncherSettings();
            }

            await div.Close(); 
        }
        #endregion



        #region Injects
        [Inject]
        AppData ad { get; set; }
        #endregion
    }
}
