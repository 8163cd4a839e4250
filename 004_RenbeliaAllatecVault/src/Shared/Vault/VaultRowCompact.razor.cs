/*
 * Code-behind for a Blazor row that shows one vault folder or key, masks its main value, and
 * supports inline editing and copying to the clipboard. Turning on the `_EditMode` setter fills
 * the name and value buffers that the markup edits. `ConfirmEdit` checks those buffers, writes
 * them back through `Vault`, persists with `ad.State.SaveAll`, and reports the outcome through the
 * snackbar. It finishes with `CancelEdit`, which clears the buffers and re-renders the row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Vault;

public partial class VaultRowCompact : ComponentBase
{
    [Parameter, EditorRequired]
    public VaultProfile Vault { get; set; }
    [Parameter]
    public VaultDropItem Item { get; set; }

    /// <summary>
    /// Setting the current value again does nothing, so calling `Edit` a second time keeps unsaved
    /// typing. Entering edit mode fills the buffers with the name and the unmasked value, and
    /// leaving it clears them.
    /// </summary>
    private bool _EditMode
    {
        get => edit_mode_backing;
        set
        {
            if (value == edit_mode_backing) return;
            if (value)
            {
                edit_name_text = Item.Name;
                edit_value_text = GetKeyValueShort(true);
            }
            else
            {
                edit_name_text = default;
                edit_value_text = default;
            }
            edit_mode_backing = value;
        }
    }

    /// <summary>
    /// Folders, and keys with no `ShowAsMainValue` entry, give "". Otherwise the entry's data is
    /// masked with one bullet per character unless `show_value` or `force_view` is set, so "abc"
    /// becomes "•••".
    /// </summary>
    private string GetKeyValueShort(bool force_view = false)
    {
        if (Item.IsFolder) return "";
        var value = Vault.GetItem(Item.VaultItem.Item2).GetFirstDataWithFlag(VaultItemDataFlags.ShowAsMainValue);
        if (value == null) return "";
        string s = value.Value.Value.Data.ToString();
        return show_value || force_view ? s : String.Join("", s.Select(x => "•"));
    }

    private bool show_value;

    /// <summary>
    /// Goes through `InvokeAsync` so callers outside this component's event handlers can still
    /// trigger a re-render.
    /// </summary>
    public void Edit()
    {
        _EditMode = true;
        InvokeAsync(StateHasChanged);
    }

    private bool edit_mode_backing;
    private string edit_name_text;
    private string edit_value_text;

    [Inject]
    private IJSRuntime js { get; set; }
    [Inject]
    private AppData ad { get; set; }
    [Inject]
    private ISnackbar sb { get; set; }

    private async Task ConfirmEdit()
    {
        // The name check applies to both folders and keys, while the value check applies only to
        // keys.
        if (String.IsNullOrWhiteSpace(edit_name_text))
        {
            sb.Add($"Name cannot be empty.", Severity.Error);
            return;
        }

        if (Item.IsFolder)
        {
            Item.Folder.Item2.Name = edit_name_text;
            // The rename is pushed into the vault's file system before `SaveAll` persists the
            // state.
            Vault.UpdateFileSystem();
            ad.State.SaveAll();
            sb.Add($"Saved changes to folder.", Severity.Success);

            await CancelEdit();
        }
        else
        {
            if (String.IsNullOrWhiteSpace(edit_value_text))
            {
                sb.Add($"Value cannot be empty.", Severity.Error);
                return;
            }

            Item.VaultItem.Item2.Name = edit_name_text;
            var item = Vault.GetItem(Item.VaultItem.Item2);
            // The edit writes to the entry the row displays, the first one flagged
            // ShowAsMainValue ("Password" where none is).
            item.Values[item.GetFirstDataWithFlag(VaultItemDataFlags.ShowAsMainValue)?.Key ?? "Password"].Data = edit_value_text;
            Vault.UpdateItem(item);


            ad.State.SaveAll();
            sb.Add($"Saved changes to key.", Severity.Success);

            await CancelEdit();
        }
    }

    private async Task CancelEdit()
    {
        _EditMode = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task CopyToClipboard()
    {
        var cp = new TextCopy.BlazorClipboard(js);
        // `force_view` is passed so the clipboard receives the real value even while the row shows
        // it masked.
        await cp.SetTextAsync(GetKeyValueShort(true));

        sb.Add($"Copied value to clipboard.", Severity.Success);
    }

}
