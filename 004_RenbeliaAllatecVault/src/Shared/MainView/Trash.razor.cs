using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Trash;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;

namespace Renbelia.Allatec.Vault.Shared.MainView;

public partial class Trash
{
    [Inject]
    private AppData app_data { get; set; }
    [Inject]
    private ISnackbar snack_bar { get; set; }

    private IEnumerable<TrashItem> GetTrashItems()
    {
        // Flattens every vault's trash into (date deleted, item) pairs. Each entry keeps its vault
        // so Restore knows where to put the item back.
        return app_data.State.Vaults.SelectMany(vault => vault.Trash.ViewTrash()
            .Select(x => new TrashItem() { DateDeleted = x.Item1, Item = x.Item2, Vault = vault }));
    }

    private void Restore(TrashItem item)
    {
        item.Vault.RestoreItem(item.Item);
        app_data.State.SaveAll();
        snack_bar.Add($"Restored \"{item.Item.Name}\" to vault \"{item.Vault.Info.Name}\".", Severity.Success);
    }
}
