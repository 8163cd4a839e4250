using Renbelia.Allatec.Vault.Electron.Pages.Workaround;
using Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints;
using Renbelia.Allatec.Vault.Shared.Data.State_v2;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Electron.Pages
{
    public partial class Restore
    {
        [Inject] RestorePointsState restore_points { get; set; }
        [Inject] IDialogService dialog_service { get; set; }
        [Inject] IRestartSoftware restart_software { get; set; }

        /// <summary>
        /// Takes the key chain password, writes the restore point over the data folder, then restarts
        /// so the restored data is loaded.
        /// </summary>
        private async Task RestoreFrom(RestoreInfo restore)
        {
            var result = await dialog_service.Show<ConfirmRestore_Dialog>("Restore", new DialogParameters()
            {
                ["PasswordMatches"] = (Func<string, bool>)restore_points.PasswordMatches
            }).Result;
            if (result.Canceled) { return; }
            // result.Data is cast to the password string the dialog returns. The cast throws if
            // the dialog returns another type.
            restore_points.Restore(PVState.DataFolder, restore, (string)result.Data);
            dialog_service.Show<RestartNotification_Dialog>("Restored", new DialogOptions() { BackdropClick = false, CloseButton = false });
            // The delay keeps the notification on screen for two seconds. A restart is needed
            // because Program loads state and restore points only at startup.
            await Task.Delay(2000);
            restart_software.Restart();
            restart_software.Close();
        }
    }
}
