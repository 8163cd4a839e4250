/*
 * Shows or hides the navigation menu from one flag in the injected AppData state. The flag lives
 * there rather than in this component, so every reader of UiSettings.CollapseNavMenu sees the same
 * value.
 */
namespace Renbelia.Allatec.Vault.Shared
{
    using Microsoft.AspNetCore.Components;
    using Renbelia.Allatec.Vault.Services;
    using Services.Interfaces;
    using Data;
    using Data.State.Vanity.NewVaultItems;
    using Data.State;
    using Data.State.VaultsGroup.Vaults.Vault;
    using Renbelia.Allatec.Vault.Data.State.Vault;
    using BetterLists;
    using Microsoft.AspNetCore.Components.Forms;
    using MudBlazor;
    using Newtonsoft.Json;
    using Renbelia.Allatec.Vault.Shared.Dialog;
    using Renbelia.Allatec.Vault.Shared.Utility;

    public partial class NavMenu : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; }

        /// <summary>
        /// Gives "collapse" while the flag is set, otherwise null, which Blazor renders as no class
        /// attribute.
        /// </summary>
        private string NavMenuCssClass
        {
            get
            {
                if (app_data.State.Runtime.UiSettings.CollapseNavMenu) return "collapse";
                else return null;
            }
        }

        /// <summary>
        /// Flips the flag: collapsed becomes expanded and back.
        /// </summary>
        private void ToggleNavMenu()
        {
            app_data.State.Runtime.UiSettings.CollapseNavMenu = !app_data.State.Runtime.UiSettings.CollapseNavMenu;
        }
    }
}
