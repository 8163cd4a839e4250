/*
 * Finds vault items that have no encrypted file and stored files that no item refers to, then lets
 * the user delete both. After the first render the lists are filled from the vault. Clearing
 * deletes each entry, saves all state and forces a full reload of the vault view.
 */
namespace Renbelia.Allatec.Vault.Shared.Vault
{
    using Microsoft.AspNetCore.Components;
    using Renbelia.Allatec.Vault.Data.State.Vault;
    using MudBlazor;
    using Renbelia.Allatec.Vault.Services;
    using Services.Interfaces;
    using Data.State.Vanity.NewVaultItems;
    using Renbelia.Allatec.Vault.Data.State;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public partial class VaultCleanup : ComponentBase
    {
        /// <summary>
        /// Items and file ids from the last Update; Clear deletes exactly these.
        /// </summary>
        private List<VaultItemDescription> unmatched_vi = new List<VaultItemDescription>();
        private List<long> unmatched_f = new List<long>();

        [Parameter, EditorRequired]
        public VaultProfile Vault { get; set; }

        [Inject]
        private NavigationManager nav { get; set; }

        [Inject]
        private ISnackbar sb { get; set; }

        [Inject]
        private AppData ad { get; set; }

        protected override async Task OnAfterRenderAsync(bool first_render)
        {
            // Later renders skip this, so the lists are refreshed only by Clear.
            if (!first_render)
            {
                return;
            }

            await Update();
        }

        private async Task Update()
        {
            // An unloaded vault leaves the lists as they were.
            if (!Vault.IsLoaded)
            {
                return;
            }

            // Emptied first so a repeated call does not add entries twice.
            unmatched_vi.Clear();
            unmatched_f.Clear();

            var unmatched = Vault.GetFilesWithoutVaultItems();

            unmatched_vi.AddRange(unmatched.Unmatched_Vault_Items);
            unmatched_f.AddRange(unmatched.Unmatched_Files);

            await InvokeAsync(StateHasChanged);
        }

        private async Task Clear()
        {
            foreach (var vi in unmatched_vi)
            {
                Vault.DeleteItem(vi, true);
            }

            foreach (var hmac in unmatched_f)
            {
                Vault.Files.TryDelete(hmac, true);
            }

            // Saves once after all deletions instead of after each one.
            ad.State.SaveAll();

            await Update();

            // The true argument forces a full page reload, so every view re-reads the saved state.
            nav.NavigateTo("/mainview/vault", true);
        }
    }
}
