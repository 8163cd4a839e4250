/*
 * Binds a theme picker to the stored settings theme: a new value is applied to the injected
 * MudTheme, the launcher settings are saved and the page is refreshed.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared;

public partial class ThemeSelectDropdown
{
    [Inject] MudTheme theme { get; set; }
    [Inject] AppData app_data { get; set; }

    [Parameter] public string Style { get; set; }
    RenbeliaMudPalettes.ThemeType Theme
    {
        get
        {
            return app_data.State.Settings.Theme;
        }
        set
        {
            // Picking the current theme again returns early, skipping the save and the refresh.
            if(value == app_data.State.Settings.Theme)
            {
                return;
            }

            app_data.State.Settings.Theme = value;
            RenbeliaMudPalettes.SetFromSettings(theme, app_data.State.Settings.Theme);
            app_data.State.SaveLauncherSettings();
            app_data.RefreshPage();
        }
    }
}
