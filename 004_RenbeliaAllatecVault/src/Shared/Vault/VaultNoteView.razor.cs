/*
 * Keeps a working copy, edit_note, apart from Note, so typed changes reach Note only on commit.
 * Switching IsEditMode re-seeds the copy from Note, Commit writes it back and passes it to
 * OnEditCommit, and CancelEdit leaves edit mode before signalling OnEditCancel.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Vault;
public partial class VaultNoteView : ComponentBase
{
    [Inject] private ISnackbar snack_bar { get; set; }

    [Parameter]
    public EventCallback OnEditCancel { get; set; }

    [Parameter]
    public EventCallback<string> OnEditCommit { get; set; }

    [Parameter]
    [EditorRequired]
    public string Note { get; set; }

    private string edit_note;

    [Parameter]
    public bool IsEditMode {
        get => is_edit_mode_backing;
        set {
            // An unchanged value returns early, so a parent re-sending the same IsEditMode on each
            // render keeps text being typed.
            if(value == is_edit_mode_backing ) return;
            edit_note = Note;
            is_edit_mode_backing = value;
        }
    }

    private bool is_edit_mode_backing;

    protected override void OnInitialized() {
        edit_note = Note;
        base.OnInitialized();
    }

    private IEnumerable<string> Validate() {
        yield break;
    }

    private async Task CancelEdit() {
        IsEditMode = false;
        await OnEditCancel.InvokeAsync();
    }

    public void ClearEdit() {
        edit_note = null;
    }

    private async Task Commit() {
        // Any message from Validate aborts the commit, and the first message is shown as an error
        // snackbar.
        if (Validate().Any()) {
            snack_bar.Add(Validate().First(), Severity.Error);
            return;
        }
        Note = edit_note;
        await OnEditCommit.InvokeAsync(Note);
    }
}
