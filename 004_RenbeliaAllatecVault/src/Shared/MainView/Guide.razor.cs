/*
 * Code-behind for the guide view that opens a community invite link, either straight through the
 * system URL opener or, in offline mode, by showing the same link in a QR code dialog.
 */
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.MainView;

public partial class Guide : ComponentBase
{
    [
        // Code injections go here
        Inject]
    IDialogService dialog_service { get; set; }
    [Inject]
    AppData app_data { get; set; }

    private void OpenDiscordLink()
    {
        // The setting is read on every click, so a change to online activity applies at once
        // without reloading the view.
        if (app_data.State.Settings.AllowOnlineActivity)
            Shared.Utility.Utils.OpenUrl("https://discord.gg/example-invite");
        else
            dialog_service.Show<QrCode_Dialog>(
                "Offline Mode Link",
                new DialogParameters()
                {
                    {
                        "Text",
                        "https://discord.gg/example-invite"
                    },
                    {
                        "Payload",
                        "https://discord.gg/example-invite"
                    }
                }
            );
    }
}
